/*
 * Tracks how many items the player has unlocked and keeps that count under the PlayerPrefs key
 * "UnlockID" across restarts. Start loads the count, or stores 1 if none exists.
 * CheckIsCanUnlockAnyting raises it by one when a click count reaches the next threshold, and
 * UnlockAll sets it to 9. Each change is saved and then redrawn by RefreshUnlockUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockManager : MonoBehaviour {

    public int[] UnlockLevelTimes;
    public HumanControl HumanControlComponent;
    public Sprite LockImage;
    public Sprite BossLockImage;
    public int NowUnlockID = 1;

    public Image[] UnlockItem;

    void Start()
    {
        if (!PlayerPrefs.HasKey("UnlockID"))
        {

            PlayerPrefs.SetInt("UnlockID", 1);
            PlayerPrefs.Save();
            NowUnlockID = 1;

        }
        else
        {

            NowUnlockID = PlayerPrefs.GetInt("UnlockID");

        }
        RefreshUnlockUI();
    }

    public void RefreshUnlockUI()
    {
        // The bound includes NowUnlockID itself, so a value of 2 swaps the sprites on items 0, 1
        // and 2.
        for (int i = 0; i < (NowUnlockID + 1); i++)
        {
            UnlockItem[i].sprite = HumanControlComponent.BadGuyBackgroundList[i];
        }
    }

    public void UnlockAll()
    {
        PlayerPrefs.SetInt("UnlockID", 9);
        PlayerPrefs.Save();
        NowUnlockID = 9;
        RefreshUnlockUI();
    }

    public bool CheckIsCanUnlockAnyting(int ClickTime)
    {
        // A stored zero is reset to 1 first, so the threshold index below never goes negative.
        if(NowUnlockID == 0)
        {
            PlayerPrefs.SetInt("UnlockID", 1);
            PlayerPrefs.Save();
            NowUnlockID = 1;
            RefreshUnlockUI();
        }
        if (NowUnlockID > UnlockLevelTimes.Length)
        {
            return false;
        }
        // Thresholds are indexed from zero: at NowUnlockID 2 the required count is
        // UnlockLevelTimes[1], and meeting it moves the count to 3.
        int NeedTime = UnlockLevelTimes[NowUnlockID-1];
        if (ClickTime >= NeedTime)
        {
            PlayerPrefs.SetInt("UnlockID",(NowUnlockID + 1));
            PlayerPrefs.Save();
            NowUnlockID = NowUnlockID + 1;
            RefreshUnlockUI();
            return true;
        }
        else
        {
            return false;
        }
    }

    // Update is called once per frame

    void Update() {
        
    }
}
