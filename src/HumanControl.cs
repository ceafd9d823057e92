/*
 * Runs a line-sorting game in which the player presses Go to let a normal master through the door
 * or Next to push a bad guy aside, against a countdown. Start records each slot's position and
 * fills m_LineUp. OnClickGO and OnClickNext dequeue the front human and judge its HumanType: a
 * wrong choice ends the game, and a right one scores, re-enqueues the human and tweens the line
 * forward, while a coroutine respawns that human at the back. NowMoveGameObject marks humans that
 * are mid-animation so that slot reassignment skips them. Update drains the timer and ends the
 * game when it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class HumanControl : MonoBehaviour
{
    /// <summary>
    /// The slot objects in front-to-back order. Their index here matches OrginalPos and is reused
    /// by BackToOrginal to rebuild the line.
    /// </summary>
    public List<GameObject> SortingGameObject = new List<GameObject>();
    /// <summary>
    /// Humans currently playing a leave or respawn animation. Slot reassignment loops skip them,
    /// and the coroutines remove them once they are placed back.
    /// </summary>
    public List<GameObject> NowMoveGameObject = new List<GameObject>();


    //Puky Image
    public Sprite MasterBackground;
    public Sprite MasterEngry;
    public Sprite MasterNormal;
    public Image PukyImage;
    public Sprite PukyNormal;
    public Sprite PukyPassBadGuy;
    public Sprite PukyChooiseBasGuy;
    public Sprite PukyHappy;

    //Human Image
    public List<Sprite> BadGuyList;
    public List<Sprite> BadGuyBackgroundList;


    /// <summary>
    /// A HumanType of 0 means a normal master using MasterNormal. Any other value k is a bad guy
    /// drawn with BadGuyList[k - 1].
    /// </summary>
    public int NowViewIndex = 0;
    /// <summary>
    /// Slot positions captured once in Start. Index 0 is the front slot and 11 is the back slot
    /// used for respawns.
    /// </summary>
    public List<Vector3> OrginalPos = new List<Vector3>();

    /// <summary>
    /// Line order. Each Go or Next click dequeues the front human and normally enqueues it again at
    /// the back.
    /// </summary>
    public Queue<GameObject> m_LineUp = new Queue<GameObject>();

    public float MaxTime = 10.0f;
    /// <summary>
    /// Remaining countdown seconds. Update decreases it, AddTime raises it up to MaxTime, and
    /// BackToOrginal resets it to three quarters of MaxTime.
    /// </summary>
    public float SetOrginalTime = 5.0f;
    public Slider TimerSlider;
    public bool bStartCD = false;

    /// <summary>
    /// Score for the current round. It is uploaded through KiiManagerComponent when the game ends.
    /// </summary>
    public int TotalClickTimes = 0;
    public Text ClickTimesText;

    public Button NextBtn;
    public Button HomeBtn;

    public KiiManager KiiManagerComponent;

    //Hidden ValueSet
    public int score;
    /// <summary>
    /// random is fixed in Start, and hiddenValue is raised together with TotalClickTimes.
    /// CheckClickIsOK expects hiddenValue to equal TotalClickTimes + random.
    /// </summary>
    public int random;
    public int hiddenValue;


    //UnLock Component
    public UnlockManager UnlockManagerComponent;
    public GameObject UnlockManUI;
    public Image Unlock_head;
    public Image Unlock_AllBody;

    public GameObject[] EndGameObjs;

    /// <summary>
    /// Digit sprites indexed by the digit value 0 to 9.
    /// </summary>
    public Sprite[] NumberImageList; 
    /// <summary>
    /// Six digit slots for the score. Index 0 holds the ones digit, index 1 the tens digit, and so
    /// on.
    /// </summary>
    public Image[] ShowSecondImage;
    public GameObject TimesUpObj;

    public bool bPause = false;
    public Sprite Pause_0;
    public Sprite Pause_1;
    public Button PauseBTN;
    public GameObject KeepBG;


    /// <summary>
    /// Head sprite used by the unlock popup when the unlocked ID is 9, in place of
    /// BadGuyBackgroundList.
    /// </summary>
    public Sprite BadGuyKoera;

    void Start()
    {
        random = Random.Range(0, 10000);
        hiddenValue = random;
        // On first launch the best score is created as 0. Otherwise the stored best score is
        // passed to the unlock manager, so earlier unlocks are applied before play starts.
        if ( !PlayerPrefs.HasKey("SelfBestScore")  )
        {
            PlayerPrefs.SetInt("SelfBestScore", 0);
            PlayerPrefs.Save();
            score = 0;
        }
        else
        {
            int bestScore = PlayerPrefs.GetInt("SelfBestScore");
            UnlockManagerComponent.CheckIsCanUnlockAnyting(bestScore);
        }

        if (!PlayerPrefs.HasKey("PlayTimes"))
        {
            PlayerPrefs.SetInt("PlayTimes", 0);
            PlayerPrefs.Save();

        }
        if (!PlayerPrefs.HasKey("ViewADTimes"))
        {
            PlayerPrefs.SetInt("ViewADTimes", 0);
            PlayerPrefs.Save();

        }
        if (!PlayerPrefs.HasKey("MaxTime"))
        {
            PlayerPrefs.SetInt("MaxTime", 10);
            PlayerPrefs.Save();
            MaxTime = 10.0f;
        }
        else
        {
            // MaxTime is stored as a whole number of seconds. The slider range is updated only on
            // this path; on first launch it keeps its Inspector value.
            int savedMaxTime = PlayerPrefs.GetInt("MaxTime");
            MaxTime = savedMaxTime;
            TimerSlider.maxValue = savedMaxTime;
        }

        OrginalPos.Clear();
        // Each slot's starting position becomes its permanent slot position, and the queue starts
        // in list order.
        foreach (GameObject obj in SortingGameObject)
        {
            OrginalPos.Add(obj.transform.localPosition);
                
            m_LineUp.Enqueue(obj);
        }
    }



    /// <summary>
    /// Shows Sec as digit sprites, with needCount being the number of decimal characters. Sec is
    /// expected to be non-negative and at most six digits long, to fit ShowSecondImage.
    /// </summary>
    public void SetSecond(int Sec)
    {
        int needCount = Sec.ToString().Length;

        if( needCount == 1)
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = false;
            ShowSecondImage[2].enabled = false;
            ShowSecondImage[3].enabled = false;
            ShowSecondImage[4].enabled = false;
            ShowSecondImage[5].enabled = false;
        }
        if (needCount == 2)
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = true;
            ShowSecondImage[2].enabled = false;
            ShowSecondImage[3].enabled = false;
            ShowSecondImage[4].enabled = false;
            ShowSecondImage[5].enabled = false;
        }
        if (needCount == 3)
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = true;
            ShowSecondImage[2].enabled = true;
            ShowSecondImage[3].enabled = false;
            ShowSecondImage[4].enabled = false;
            ShowSecondImage[5].enabled = false;
        }
        if( needCount == 4)
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = true;
            ShowSecondImage[2].enabled = true;
            ShowSecondImage[3].enabled = true;
            ShowSecondImage[4].enabled = false;
            ShowSecondImage[5].enabled = false;
        }
        if( needCount == 5 )
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = true;
            ShowSecondImage[2].enabled = true;
            ShowSecondImage[3].enabled = true;
            ShowSecondImage[4].enabled = true;
            ShowSecondImage[5].enabled = false;
        }
        if(needCount == 6)
        {
            ShowSecondImage[0].enabled = true;
            ShowSecondImage[1].enabled = true;
            ShowSecondImage[2].enabled = true;
            ShowSecondImage[3].enabled = true;
            ShowSecondImage[4].enabled = true;
            ShowSecondImage[5].enabled = true;
        }

        for (int i = 0; i < needCount; i++)
        {
            // Digit i is taken with float division and a remainder. For Sec = 47, i = 0 gives 47 %
            // 10 = 7, and i = 1 gives 4.7 % 10 = 4.7, truncated to 4.
            int num = (int)((Sec / Mathf.Pow(10, i)) % 10);
            ShowSecondImage[i].sprite = NumberImageList[num];
        }

    }

    public void SetTotalClick(int add)
    {
       
        // Both counters move by the same amount so that the check in CheckClickIsOK keeps holding.
        TotalClickTimes += add;
        hiddenValue += add;
        CheckClickIsOK();
    }

  
    /// <summary>
    /// Closes the unlock popup and resumes the timer and buttons that CheckClickIsOK disabled.
    /// </summary>
    public void OnClickKeep()
    {
        UnlockManUI.SetActive(false);
        NextBtn.interactable = true;
        HomeBtn.interactable = true;
        this.bStartCD = true;

    }

    /// <summary>
    /// Toggles pause. It shows the KeepBG overlay, swaps the button sprite between Pause_0 and
    /// Pause_1, and stops or resumes both the buttons and the countdown.
    /// </summary>
    public void ClickPause()
    {
        if( !bPause )
        {
            KeepBG.SetActive(true);
            PauseBTN.image.sprite = Pause_1;
            NextBtn.interactable = false;
            HomeBtn.interactable = false;
            this.bStartCD = false;
            bPause = true;
        }
        else
        {
            KeepBG.SetActive(false);
            PauseBTN.image.sprite = Pause_0;
            NextBtn.interactable = true;
            HomeBtn.interactable = true;
            this.bStartCD = true;
            bPause = false;
        }
    }
    public void CheckClickIsOK()
    {
        // If the two counters no longer differ by exactly random, the score is cleared instead of
        // being shown or checked for unlocks.
        if( hiddenValue == TotalClickTimes + random)
        {
            // SetClickTimes, the caller on the click path, overwrites this text with
            // TotalClickTimes right after this method returns.
            ClickTimesText.text = score.ToString();
            SetSecond(TotalClickTimes);
            // When a new unlock happens, play pauses until OnClickKeep is pressed.
            bool isUnlock = UnlockManagerComponent.CheckIsCanUnlockAnyting(TotalClickTimes);

            if( isUnlock )
            {
                NextBtn.interactable = false;
                HomeBtn.interactable = false;
                this.bStartCD = false;

                if( UnlockManagerComponent.NowUnlockID == 9)
                {
                    Unlock_head.sprite = BadGuyKoera;
                }
                else
                {
                    Unlock_head.sprite =  BadGuyBackgroundList[UnlockManagerComponent.NowUnlockID];
                }
                Unlock_AllBody.sprite = BadGuyList[UnlockManagerComponent.NowUnlockID];
                UnlockManUI.SetActive(true);
                SoundManager.instance.UnlockMan();
                int count = 0;
                // Only the fourth human in the queue (count 3) becomes the newly unlocked type, so
                // it reaches the front a few clicks later. HumanType is set to NowUnlockID + 1 to
                // match the k - 1 sprite rule.
                foreach (GameObject obj in m_LineUp)
                {
                    if (count == 3)
                    {
                        obj.GetComponent<Image>().sprite = BadGuyList[UnlockManagerComponent.NowUnlockID];
                        obj.GetComponent<Human>().HumanType = UnlockManagerComponent.NowUnlockID + 1;
                        break;
                    }
                    count++;
                }
            }
        }
        else
        {
            this.score = 0;
            this.TotalClickTimes = 0;
            ClickTimesText.text = this.score.ToString();
            Debug.Log("You have Fix Times");
        }
    }

    public void SetClickTimes( )
    {
        SetTotalClick(1);
        ClickTimesText.text = TotalClickTimes.ToString();
    }

  
    /// <summary>
    /// Gives Obj a random type. With a 1 in 6 chance it is a bad guy, and otherwise it is a normal
    /// master.
    /// </summary>
    public void SpawnHumanType( GameObject Obj )
    {
        int VillainRoll = Random.Range(0, 6);

        if( VillainRoll == 0)
        {
            // num falls in 0 to NowUnlockID + 1. Any value up to NowUnlockID picks an unlocked bad
            // guy directly, and the top value leads to a second roll.
            int num = Random.Range(0, UnlockManagerComponent.NowUnlockID + 2 );
            if( num >= UnlockManagerComponent.NowUnlockID + 1 )
            {
                // On the second roll, 0 and 1 (2 chances in 5) pick indices 10 and 11 whatever the
                // unlock progress is. Any other value picks a random unlocked index. For example,
                // with NowUnlockID = 2 a bad guy can be index 0, 1, 2, 10 or 11, so BadGuyList
                // needs at least 12 entries.
                int NumRand = Random.Range(0, 5);
                if( NumRand == 0 )
                {
                    NumRand = 10;
                }
                else if( NumRand == 1)
                {
                    NumRand = 11;
                }
                else
                {
                    NumRand = Random.Range(0, UnlockManagerComponent.NowUnlockID + 1);
                }

                Obj.GetComponent<Image>().sprite = BadGuyList[NumRand];
                Obj.GetComponent<Human>().HumanType = NumRand + 1;
            }
            else
            {
                Obj.GetComponent<Image>().sprite = BadGuyList[num];
                Obj.GetComponent<Human>().HumanType = num + 1;
            }
        }
        else
        {
            Obj.GetComponent<Image>().sprite = MasterNormal;
            Obj.GetComponent<Human>().HumanType = 0;
        }
    }

    /// <summary>
    /// Resets the line for a new round. It restores slot positions and indices, rerolls every human
    /// and rebuilds the queue in list order.
    /// </summary>
    public void BackToOrginal()
    {
        m_LineUp.Clear();

        ShowSecondImage[0].enabled = false;
        ShowSecondImage[1].enabled = false;
        ShowSecondImage[2].enabled = false;
        ShowSecondImage[3].enabled = false;
        ShowSecondImage[4].enabled = false;
        ShowSecondImage[5].enabled = false;

        for (int i = 0; i < SortingGameObject.Count; i++ )
        {
            SortingGameObject[i].transform.localPosition = OrginalPos[i];
            SortingGameObject[i].GetComponent<Human>().OrginalIndex = i ;

            SpawnHumanType(SortingGameObject[i]);


            m_LineUp.Enqueue(SortingGameObject[i]);
        }
        NowMoveGameObject.Clear();

        PukyImage.sprite = PukyNormal;

        this.TotalClickTimes = 0;
        ClickTimesText.text = string.Empty;
        // Each round starts with three quarters of MaxTime. With MaxTime = 10 that is 7.5 s.
        this.SetOrginalTime = MaxTime * 0.75f;
        TimerSlider.value = 0;
    }

    /// <summary>
    /// Started by OnClickGO after obj has been dequeued and added to NowMoveGameObject. Until the
    /// first yield, the loop therefore packs only the other humans into slots 0 upward.
    /// </summary>
    IEnumerator MasterIntoDoor( GameObject obj , int MoveID)
    {
        
        int SlotID = 0;
        foreach ( GameObject lineObj in m_LineUp )
        {
            if( NowMoveGameObject.Contains(lineObj) )
            {
                continue;
            }
            lineObj.GetComponent<Human>().OrginalIndex = SlotID;
            ZTween.use(lineObj).moveTo(OrginalPos[SlotID], 0.1f).call( BeNormal );
            SlotID++;
        }

        //Change Background
        obj.GetComponent<Image>().sprite = MasterBackground;

        //Chang Animation Anition
        obj.GetComponent<Animator>().SetTrigger("bMasterToDoor");

        //down
        Vector3 NextPos = OrginalPos[0];
        // Fixed door position used as the tween target. z is taken from the front slot.
        NextPos.x = -134f;
        NextPos.y = 350f;
        //Lerp Movement
        ZTween.use(obj).moveTo(NextPos, 0.3f);

        yield return new WaitForSeconds(0.4f);

        // After the wait, obj is placed one slot past the highest OrginalIndex in the line, capped
        // at 11, the last slot.
        int MaxID = 0;
        foreach (GameObject sortingObj in SortingGameObject)
        {
           int ID = sortingObj.GetComponent<Human>().OrginalIndex;
            if( MaxID < ID )
            {
                MaxID = ID;
            }

        }
        MaxID += 1;

        if( MaxID > 11 )
        {
            MaxID = 11;
        }
        obj.GetComponent<Human>().OrginalIndex = MaxID;


        //faster to BackPosition
        obj.transform.localPosition = OrginalPos[MaxID];


        //Reset all
        obj.GetComponent<Image>().sprite = MasterNormal;

        // The human comes back as a fresh random type before it leaves the moving list.
        this.SpawnHumanType(obj);

        //remove this Move List
        NowMoveGameObject.Remove(obj);



        yield return null;
    }

    /// <summary>
    /// Extends the countdown, clamped to MaxTime. For example, 9.9 s + 0.25 s with MaxTime = 10
    /// gives 10 s.
    /// </summary>
    public void AddTime( float addTime )
    {
        SetOrginalTime += addTime;
        if( SetOrginalTime >= MaxTime )
        {
            SetOrginalTime = MaxTime;
        }
    }

   
    /// <summary>
    /// Shows the end screen for the given HumanType and falls back to EndGameObjs[0] when that
    /// entry is empty. The ID must lie within the array.
    /// </summary>
    public void CheckEndGame(int HumanTypeID)
    {
        SoundManager.instance.SetBgStop();
        if( EndGameObjs[HumanTypeID] != null )
        {
            EndGameObjs[HumanTypeID].SetActive(true);
        }
        else
        {
            EndGameObjs[0].SetActive(true);
        }
    }
    /// <summary>
    /// Go action. A human is judged only when it is in the front slot: OrginalIndex 0 wraps
    /// MoveIndex to 11. A human in any other slot is just re-enqueued at the back.
    /// </summary>
    public void OnClickGO( )
    {
        GameObject obj = m_LineUp.Dequeue();

        int OrginalIndex = obj.GetComponent<Human>().OrginalIndex;
        int MoveIndex = OrginalIndex  - 1;

        if ( MoveIndex < 0 )
        {
            MoveIndex = 11;
        }
        if( MoveIndex == 11  )
        {
            // A master is the right choice for Go. The score rises, 0.25 s is added, and
            // MasterIntoDoor animates it through the door.
            if (obj.GetComponent<Human>().HumanType == 0)
            {
                NowMoveGameObject.Add(obj);
                StartCoroutine(MasterIntoDoor(obj, MoveIndex));
                SetClickTimes();
                AddTime(0.25f);
                PukyImage.sprite = PukyHappy;
                SoundManager.instance.PlayGo(10); 
            }
            else
            {
         
                // A bad guy sent through the door ends the game. The timer and buttons stop, and
                // the score is uploaded. The return keeps the human out of the queue, so the line
                // is not touched again.
                NextBtn.interactable = false;
                HomeBtn.interactable = false;
                this.bStartCD = false;
                PukyImage.sprite = PukyChooiseBasGuy;
                SoundManager.instance.UIClickAudio(11);
                //Wrong Game Ends
                StartCoroutine(DelayToShowEndUI( obj.GetComponent<Human>().HumanType )  );
                KiiManagerComponent.UpdateScoreToKii(TotalClickTimes);
               return;
            }
        }


        m_LineUp.Enqueue(obj);

    }


    IEnumerator DelayToShowEndUI( int Type )
    {
        yield return new WaitForSeconds(2);
        CheckEndGame(Type);
    }



    /// <summary>
    /// Next action, the mirror of OnClickGO. Skipping a master ends the game, and pushing a bad guy
    /// aside scores.
    /// </summary>
    public void OnClickNext( )
    {
        
        GameObject obj = m_LineUp.Dequeue();

        int OrginalIndex = obj.GetComponent<Human>().OrginalIndex;
        int MoveIndex = OrginalIndex - 1;
  
        if (MoveIndex < 0)
        {
            MoveIndex = 11;
        }

        bool IsGameOver = false;

        if( MoveIndex == 11  )
        {

            if (obj.GetComponent<Human>().HumanType == 0)
            {
                NextBtn.interactable = false;
                HomeBtn.interactable = false;
                this.bStartCD = false;
                obj.GetComponent<Image>().sprite = MasterEngry;

                PukyImage.sprite = PukyChooiseBasGuy;
                SoundManager.instance.UIClickAudio(11);
                IsGameOver = true;

                //Point End Page Test
                StartCoroutine(DelayToShowEndUI( 0)  );
                KiiManagerComponent.UpdateScoreToKii( TotalClickTimes);
            }
            else if( !NowMoveGameObject.Contains(obj) )
            {
                SetClickTimes();

                Vector3 MoveToPos = OrginalPos[0];
                // The pushed human slides 350 units left of the front slot. ResetHuman then moves
                // it to slot 11.
                MoveToPos.x -= 350;

      
                PukyImage.sprite = PukyPassBadGuy;
                ZTween.use(obj).moveTo(MoveToPos, 0.1f);
                NowMoveGameObject.Add(obj);
                StartCoroutine(ResetHuman(obj, MoveIndex));

                AddTime(0.25f);

                SoundManager.instance.PlayGo(12);
            }


        }

        // The human goes to the back even on game over. The return after it skips the line
        // shuffle, so the scene stays frozen for the end screen.
        m_LineUp.Enqueue(obj);

        if (IsGameOver)
        {
            return;
        }
        // Packs all humans that are not moving into consecutive slots from the front. The leaving
        // human is skipped, so the others move up by one.
        int SlotID = 0;
        foreach (GameObject lineObj in m_LineUp)
        {
            if (NowMoveGameObject.Contains(lineObj))
            {
                continue;
            }
            lineObj.GetComponent<Human>().OrginalIndex = SlotID;
            ZTween.use(lineObj).moveTo(OrginalPos[SlotID], 0.1f).call(BeNormal);
            SlotID++;
        }
    }

    /// <summary>
    /// Waits 3 s and then returns to the main UI through MainControlComponent.
    /// </summary>
    IEnumerator TestBackMain()
    {
        yield return new WaitForSeconds(3);
        MainControlComponent.BackToMainUI();
        yield return null;

    }
    /// <summary>
    /// MoveID is the slot to respawn into, 11 when called from OnClickNext.
    /// </summary>
    IEnumerator ResetHuman( GameObject Obj,int MoveID)
    {
        // The 0.2 s wait lets the 0.1 s slide-out tween finish before the human is rerolled and
        // placed at the back.
        yield return new WaitForSeconds(0.2f);

        this.SpawnHumanType(Obj);
        Obj.transform.localPosition = OrginalPos[MoveID];
        NowMoveGameObject.Remove(Obj);
        yield return null;
    }

    /// <summary>
    /// Tween callback that resets the mascot face after the line has moved.
    /// </summary>
    public void BeNormal()
    {
        PukyImage.sprite = PukyNormal;
    }




    public MainControl MainControlComponent;

    void Update()
    {

        //Timer machine
        if ( !bStartCD )
        {
            return;
        }

        // Counts down only while bStartCD is true. Game start, OnClickKeep and ClickPause turn it
        // on, and every game-over path turns it off.
        if (SetOrginalTime > 0)
        {
            SetOrginalTime -= Time.deltaTime;
        }
        // Runs once per game over, because bStartCD is cleared here and the early return then
        // stops further ticks.
        if (SetOrginalTime <= 0)
        {

            TimesUpObj.SetActive(true);
            SoundManager.instance.UIClickAudio(11);
            SetOrginalTime = 0.0f;
            Debug.Log("GameOVer");
            NextBtn.interactable = false;
            HomeBtn.interactable = false;
            PukyImage.sprite = PukyChooiseBasGuy;
            this.bStartCD = false;
            StartCoroutine(DelayToShowEndUI(0));

            //Kii Check High Score
            KiiManagerComponent.UpdateScoreToKii(TotalClickTimes);
        }
        // The slider shows the remaining seconds, so it empties as time runs out.
        TimerSlider.value = SetOrginalTime;
    }
}
