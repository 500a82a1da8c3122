/*
 * Runs a three-tab popup over the map that holds the mission, collection and memory boards.
 * OnCreate builds the boards and one Tab strip per child of "Tab", and each strip reports clicks
 * back to OnTab. OnShow blurs the map, resets the collection data and opens tab 0. Updates and
 * refreshes go to the mission board only while it is visible. The memory board reopens this window
 * through OpenMemoryBoard after a building change.
 */
using UnityEngine;

public class UIMission : UINarrowWindow
{
    private UIMissionMissionBoard m_missionBoard;
    private UIMissionCollectionBoard m_collectionBoard;
    private UIMissionMemoryBoard m_memoryBoard;
    private UIButton m_closeBtn;
    /// <summary>
    /// Holds one button strip per tab; only the strip of the selected tab is shown, so each strip
    /// shows its own tab as current.
    /// </summary>
    private Tab[] m_tabs = new Tab[3];

    public UIMission()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate(); 

        m_missionBoard = new UIMissionMissionBoard(GetChildComponent<Transform>("MissionBoard"), CurCamera);
        m_collectionBoard = new UIMissionCollectionBoard(GetChildComponent<Transform>("CollectionBoard"));
        m_memoryBoard = new UIMissionMemoryBoard(GetChildComponent<Transform>("MemoryBoard"));
        m_closeBtn = GetChildComponent<UIButton>("CloseBtn");

        var tabTrans = GetChildComponent<Transform>("Tab");
        for (int i=0;i<tabTrans.childCount;i++)
        {
            // Strip i gets id i, so a click on button i of strip i is ignored and the other two
            // buttons switch tabs.
            m_tabs[i] = new Tab(tabTrans.GetChild(i));
            m_tabs[i].SetCb(OnTab, i);
        }

        AddChildComponentMouseClick("CloseBtn", () => { LoginState.Instance.ClosePopUpWindow(true, false); });
    }

    public override void OnShow()
    {
        base.OnShow();

        MapGlobal.Blur(true);
        HudManager.Instance.ShowRes();
        m_closeBtn.isEnabled = true;
        m_missionBoard.Show();
        // Reset loads the collection data and sets its page to 0; it has to run before tab 1 can
        // call Refresh, which reads that data.
        m_collectionBoard.Reset();
        OnTab(0);
        for (int i=0;i<3;i++)
        {
            // Each strip turns off its collection or memory buttons when there is no collection or
            // the memory mission is still locked.
            m_tabs[i].Refresh();
        }
    }

    public override void OnHide()
    {
        base.OnHide();

        MapGlobal.Blur(false);
    }

    public override void OnShowEffectPlayOver()
    {
        // Shows the map tutorial once, after exactly one finished stage; the flag is written first
        // so the tutorial does not trigger again.
        if (LocalUser.Current.FinishedStageCount == 1 && !DB.HasKey("MissionFtue"))
        {
            DB.SetInt("MissionFtue", 1);
            FtueManager.Instance.ClearFtue();
            GlobalVars.CurStageNum = 10003;
            FtueManager.Instance.LoadStageFtue(FtueType.Map);
        }

        base.OnShowEffectPlayOver();
        if (m_missionBoard.Visible)
        {
            m_missionBoard.OnShowEffectPlayOver();
        }
    }


    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_missionBoard.Visible)
        {
            m_missionBoard.Update();
        }
    }

    public void RefreshMissionItems()
    {
        if (m_missionBoard.Visible)
        {
            m_missionBoard.RefreshItems();
        }
    }

    /// <summary>
    /// The tab switch hides every strip and board and then turns on only the strip and board for
    /// id. The collection and memory boards also rebuild their contents at this point.
    /// </summary>
    void OnTab(int id)
    {
        Util.PlaySound("Button");
        for (int i=0;i<m_tabs.Length;i++)
        {
            m_tabs[i].trans.gameObject.SetActive(false);
        }
        m_tabs[id].trans.gameObject.SetActive(true);

        m_missionBoard.SetActive(false);
        m_collectionBoard.SetActive(false);
        m_memoryBoard.SetActive(false);
        if(id == 0)
        {
            m_missionBoard.SetActive(true);
        }
        if (id == 2)
        {
            m_memoryBoard.SetActive(true);
            m_memoryBoard.Refresh();
        }
        if(id== 1)
        {
            m_collectionBoard.SetActive(true);
            m_collectionBoard.Refresh();
        }
    }

    /// <summary>
    /// OnTab(2) refreshes at the old page; SetMission then moves to the mission's page and
    /// refreshes again.
    /// </summary>
    public void OpenMemoryBoard(CastleMissionManager.Mission mission)
    {
        OnTab(2);
        m_memoryBoard.SetMission(mission);
    }

    public void DisableAll()
    {
        for(int i=0;i<m_tabs.Length;i++)
        {
            m_tabs[i].DisableBtn();
        }
        m_closeBtn.isEnabled = false;
    }

    public void RefreshUI()
    {
        m_missionBoard.RefreshUI();
    }

    public class Tab
    {
        public Transform trans;
        UIButton[] m_btns = new UIButton[3];
        System.Action<int> m_cb;
        int m_id;
        public Tab(Transform trans)
        {
            this.trans = trans;
            for(int i=0;i<3;i++)
            {
                var index = i;
                m_btns[i] = trans.GetChild(i).GetComponent<UIButton>();
                m_btns[i].gameObject.AddChildComponentMouseClick(()=> {
                    // index is copied per loop pass so each lambda keeps its own button number
                    // rather than the final loop value.
                    if (m_id != index)
                    {
                        m_cb(index);
                    }
                });
            }
        }

        public void SetCb(System.Action<int> cb, int id)
        {
            m_cb = cb;
            m_id = id;
        }

        public void Refresh()
        {
            for (int i = 0; i < 3; i++)
            {
                m_btns[i].enabled = true;
                m_btns[i].isEnabled = true;
            }

            // A strip never disables the button for its own tab.
            if(m_id != 1)
            {
                var btn = trans.GetChild(1).GetComponent<UIButton>();
                if (!SingletonClass<CollectionManager>.Singleton.HasAnyCollection())
                {
                    btn.isEnabled = false;
                }
            }

            if(m_id!=2)
            {
                var btn = trans.GetChild(2).GetComponent<UIButton>();
                if (!SingletonClass<MemoryMission>.Singleton.IsUnlocked())
                {
                    btn.isEnabled = false;
                }
            }
        }

        public void DisableBtn()
        {
            for (int i = 0; i < 3; i++)
            {
                // Only buttons that are currently interactive have their component switched off;
                // buttons already greyed out by Refresh are left as they are.
                if(m_btns[i].isEnabled)
                {
                    m_btns[i].enabled = false;
                }
            }
        }
    }
}
