/*
 * Shows leaderboard entries in fixed Text slots and pages through them. RefreshLeaderBoardList
 * stores the data and draws the first page. GoNextPage and GoLastPage move NowPage one step
 * between 0 and TotalPage and redraw through SetNewScore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardManager : MonoBehaviour
{
    /// <summary>
    /// Row slots are indexed in parallel up to HitsList.Length, so NamesList and RanksList need at
    /// least that many entries. Note that NamesList holds Text slots, while NameList holds the
    /// data.
    /// </summary>
    public Text[] HitsList;
    public Text[] NamesList;
    public Text[] RanksList;
    public int NowPage = 0;
    public GameObject NextPageObj;
    public GameObject LastPageObj;
    public Sprite SecondPAgeBG;
    public Sprite FirstPageBG;
    /// <summary>
    /// Pages run from 0 to TotalPage, so 4 gives five pages, matching the start offsets 0 to 40
    /// below.
    /// </summary>
    public int TotalPage = 4;
    public List<string> NameList = new List<string>();
    public List<int> ScoreList = new List<int>();
    public Image LeaderBoardBG;

    void Start()
    {

    }

    public void OnCloseLeaderBoardUI()
    {
        NowPage = 0;
        LeaderBoardBG.sprite = FirstPageBG;
        NextPageObj.SetActive(false);
        LastPageObj.SetActive(false);
        for (int i = 0; i < HitsList.Length; i++)
        {
            HitsList[i].text = string.Empty;
            NamesList[i].text = string.Empty;
            RanksList[i].text = string.Empty;
        }
    }

    /// <summary>
    /// With no data it returns without clearing the rows. Example: PageID 2 with 25 entries shows
    /// indexes 20 to 24, ranked 21 to 25, and leaves later rows empty. Page 0 shows no ranks.
    /// </summary>
    public void SetNewScore(int PageID)
    {
        if(NameList.Count == 0)
        {
            return;
        }

        int getStartIndex = 0;

        // Only pages 0 and 1 set the background, so pages 2 to 4 keep the sprite already shown.
        // Any other PageID draws from index 0.
        if (PageID == 0)
        {
            getStartIndex = 0;
            LeaderBoardBG.sprite = FirstPageBG;
        }
        else if (PageID == 1)
        {
            getStartIndex = 10;
            LeaderBoardBG.sprite = SecondPAgeBG;
        }
        else if (PageID == 2)
        {
            getStartIndex = 20;
        }
        else if (PageID == 3)
        {
            getStartIndex = 30;
        }
        else if (PageID == 4)
        {
            getStartIndex = 40;
        }
        else
        {
            getStartIndex = 0;
        }

        for (int i = 0; i < HitsList.Length; i++)
        {
            HitsList[i].text = string.Empty;
            NamesList[i].text = string.Empty;
            RanksList[i].text = string.Empty;
        }

        int row = 0;

        for (int i = getStartIndex; i < NameList.Count; i++)
        {
            if(i > NameList.Count - 1)
            {
                return;
            }

            if(row > HitsList.Length - 1)
            {
                return;
            }

            HitsList[row].text = ScoreList[i].ToString();
            NamesList[row].text = NameList[i];

            if (PageID != 0)
            {
                RanksList[row].text = (i + 1).ToString();
            }

            row++;
        }
    }

    /// <summary>
    /// Moving past TotalPage clamps NowPage and redraws nothing. Reaching TotalPage hides the next
    /// button.
    /// </summary>
    public void GoNextPage()
    {
        NowPage++;
        if(NowPage > TotalPage)
        {
            NowPage = TotalPage;
            return;
        }

        SetNewScore(NowPage);

        if (NowPage == 0)
        {
            NextPageObj.SetActive(true);
            LastPageObj.SetActive(false);
        }else if(NowPage == TotalPage)
        {
            NextPageObj.SetActive(false);
            LastPageObj.SetActive(true);
        }
        else
        {
            NextPageObj.SetActive(true);
            LastPageObj.SetActive(true);
        }
    }

    /// <summary>
    /// Going below 0 clamps NowPage and redraws nothing. On page 0 the back button is hidden.
    /// </summary>
    public void GoLastPage()
    {
        NowPage--;
        if (NowPage < 0)
        {
            NowPage = 0;
            return;
        }

        SetNewScore(NowPage);

        if (NowPage == 0)
        {
            NextPageObj.SetActive(true);
            LastPageObj.SetActive(false);
        }
        else
        {
            NextPageObj.SetActive(true);
            LastPageObj.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps the caller's list objects, not copies, and draws the first page without ranks. NowPage
    /// is not reset here; OnCloseLeaderBoardUI resets it.
    /// </summary>
    public void RefreshLeaderBoardList(List<string> getNamesList, List<int> getScoreList)
    {
        NameList = getNamesList;
        ScoreList = getScoreList;
        for(int i = 0; i < HitsList.Length; i++)
        {
            HitsList[i].text = string.Empty;
            NamesList[i].text = string.Empty;
            RanksList[i].text = string.Empty;
        }
        NextPageObj.SetActive(true);
        LastPageObj.SetActive(false);
        for(int i = 0; i < getNamesList.Count; i++)
        {
            if(i > getNamesList.Count - 1)
            {
                return;
            }

            if(i > HitsList.Length - 1)
            {
                return;
            }

            HitsList[i].text = getScoreList[i].ToString();
            NamesList[i].text = getNamesList[i];
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
