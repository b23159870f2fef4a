/*
 * Holds one leaderboard entry and converts it to and from JSON with JsonUtility. The public field
 * names become the JSON keys.
 */
using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Database;

public class UserAndScore
{
    public string nickname;
    public string country;
    public long score;

    public UserAndScore(string nickname, string country, long score)
    {
        this.nickname = nickname;
        this.country = country;
        this.score = score;
    }

    public UserAndScore(string json)
    {
        // Parses into a temporary instance and copies its three fields, since a constructor cannot
        // replace this.
        UserAndScore user = JsonUtility.FromJson<UserAndScore>(json);
        this.nickname = user.nickname;
        this.country = user.country;
        this.score = user.score;
    }

    public string ToJsonObject()
    {
        return JsonUtility.ToJson(this);
    }
}
