/*
 * Keeps a global and a regional score list, both filled through GameManager fetches and sorted
 * highest score first. currentActiveLeaderboard points at whichever list the UI should draw, and
 * setGlobalIsActiveList switches it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderboardHandler
{
    public LeaderboardHandler()
    {
        globalList = new List<UserAndScore>();
        localList = new List<UserAndScore>();
        // Both lists start empty and global is active, so readers get an empty list rather than
        // null before any fetch.
        currentActiveLeaderboard = globalList;
    }

    List<UserAndScore> globalList { get; set; }
    List<UserAndScore> localList { get; set; }

    public List<UserAndScore> currentActiveLeaderboard { get; private set; }

    public void fetchLeaderboard(System.Action<bool> callback)
    {
        // The callback fires once per fetch, true after a global list, false after no global list
        // and after the regional one, in whichever order they return.
        GameManager.Instance.FetchGlobalHighScore((List<UserAndScore> gList) =>
        {
            if (gList != null)
            {
                populateGlobal(gList);
                // populateGlobal replaces the list object, so the active reference is assigned
                // again to point at the new one.
                currentActiveLeaderboard = globalList;
            }
            callback(gList != null);
        });
        GameManager.Instance.FetchLocalHighScore((List<UserAndScore> lList) =>
        {
            if (lList != null)
            {
                populateLocal(lList);
                // A regional result also leaves the global list active.
                currentActiveLeaderboard = globalList;
            }
            callback(false);
        });
    }

    public void setGlobalIsActiveList(bool active)
    {
        if (active)
        {
            currentActiveLeaderboard = globalList;
        }
        else
        {
            // Stores a reference, so a later populate call replaces the list without updating this
            // pointer.
            currentActiveLeaderboard = localList;
        }
    }

    private void populateGlobal(List<UserAndScore> gList)
    {
        // Global entries are sorted but not trimmed.
        globalList = gList.OrderByDescending(x => x.score).ToList();
    }

    private void populateLocal(List<UserAndScore> lList)
    {
        // Keeps only the top 50 by score: 73 entries give 50.
        if (lList.Count > 50)
        {
            localList = lList.OrderByDescending(x => x.score).Take(50).ToList();
        } else
        {
            localList = lList.OrderByDescending(x => x.score).ToList();
        }
    }
}
