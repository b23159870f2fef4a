/*
 * Shows the saved nickname and region in two text fields, or placeholders when either is missing.
 * It runs on Start and again through UpdateCountryAndName after registration.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameAndCountry : MonoBehaviour
{
    public Text nickname;
    public Text country;

    void Start()
    {
        setNicknameAndRegion();
    }

    public void UpdateCountryAndName()
    {
        setNicknameAndRegion();
    }

    void setNicknameAndRegion()
    {
        string _nickName = GameManager.Instance.progress.nickName;
        string _country = GameManager.Instance.progress.region;
        // Both values are needed: a nickname with an empty region shows both placeholders.
        if (!string.IsNullOrEmpty(_nickName) && !string.IsNullOrEmpty(_country))
        {
            nickname.text = _nickName;
            country.text = _country;
        }
        else
        {
            nickname.text = "<Nickname>";
            country.text = "<Your Region>";
        }
    }
}
