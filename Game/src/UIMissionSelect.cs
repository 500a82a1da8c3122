/*
 * Multiple-choice dialog for a selection mission. Show stores the mission and pops the window up.
 * OnShow loads the question by mission ID, shows the 3- or 4-answer layout that matches the answer
 * count, and opens a side dialog bubble. A pick is recorded through SelectMission. A right answer
 * queues the mission ID in the board's finishedMissions, and a wrong one sets missionSelectWrong
 * and takes the star cost, floored at 0.
 */
using UnityEngine;

/// <summary>
/// 选择任务面板
/// </summary>
public class UIMissionSelect : UIDialogScale
{
    private UISprite m_questionImg;
    private UILabel m_title;
    private UnityEngine.Transform[] m_answerItems;
    private UIButton[] m_answerButtons;
    private UnityEngine.Transform m_answers3;
    private UnityEngine.Transform m_answers4;
    /// <summary>
    /// Both layouts are cached once in OnCreate. OnShow points m_answerItems and m_answerButtons at
    /// one of the two sets.
    /// </summary>
    private UnityEngine.Transform[] m_answers3Items = new UnityEngine.Transform[3];
    private UnityEngine.Transform[] m_answers4Items = new UnityEngine.Transform[4];
    private UIButton[] m_answer3Buttons = new UIButton[3];
    private UIButton[] m_answer4Buttons = new UIButton[4];
    private bool m_selCorrect;
    private SelectMission.Data m_data;
    private CastleMissionManager.Mission m_missionData;
    private UIDialogBase m_uiBase;

    public override void OnCreate()
    {
        base.OnCreate();

        m_questionImg = GetChildComponent<UISprite>( "QuestionImg" );
        m_title = GetChildComponent<UILabel>( "Title" );

        Transform answers = GetChildComponent<Transform>( "Answer" );
        m_answers3 = answers.FindChild( "3A" );
        m_answers4 = answers.FindChild( "4A" );

        // 选项
        for ( int i = 0; i < 3; i++ )
        {
            // Children are taken by index, so the answer order follows the child order under 3A or
            // 4A.
            m_answers3Items[i] = m_answers3.GetChild( i );
            m_answer3Buttons[i] = AddAnswerBtnCb( m_answers3Items[i], i );
        }
        for ( int i = 0; i < 4; i++ )
        {
            m_answers4Items[i] = m_answers4.GetChild( i );
            m_answer4Buttons[i] = AddAnswerBtnCb( m_answers4Items[i], i );
        }

        AddChildComponentMouseClick( "CloseBtn", OnBackKey );
    }

    public override void OnShow()
    {
        base.OnShow();
        // m_missionData must already be set by Show when this runs.
        m_data = SingletonClass<SelectMission>.Singleton.Get( m_missionData.id );
        m_questionImg.spriteName = m_data.image;
        m_title.text = Localization.Get( m_data.title );

        m_answers3.gameObject.SetActive( false );
        m_answers4.gameObject.SetActive( false );
        m_answerItems = null;
        m_answerButtons = null;
        // Any other answer count leaves both layouts hidden and both arrays null.
        if ( m_data.answers.Count == 3 )
        {
            m_answerItems = m_answers3Items;
            m_answers3.gameObject.SetActive( true );
            m_answerButtons = m_answer3Buttons;
        }
        if ( m_data.answers.Count == 4 )
        {
            m_answerItems = m_answers4Items;
            m_answers4.gameObject.SetActive( true );
            m_answerButtons = m_answer4Buttons;
        }

        for ( int i = 0; i < m_data.answers.Count; i++ )
        {
            RefreshAnswer( m_answerItems[i], i );
        }

        // Buttons are enabled again on every show, because OnSel disables them.
        for ( int i = 0; i < m_answerButtons.Length; i++ )
        {
            m_answerButtons[i].enabled = true;
        }

        UIDialogBase.DialogInfo info = new UIDialogBase.DialogInfo();
        info.head = "DialogHeadDaubtNoSign";
        info.isLeft = true;
        info.dialog = Localization.Get( m_data.dialog );
        info.name = Localization.Get( "Rita" );
        m_uiBase = UIDialogBase.SetInfo( info );
        m_uiBase.ShowWindow();
    }

    public override void OnHide()
    {
        base.OnHide();
        // Hides the dialog bubble that OnShow opened.
        m_uiBase.HideWindow();
    }

    public static void Show( CastleMissionManager.Mission missionData )
    {
        UIMissionSelect self = UIWindowManager.Singleton.GetUIWindow<UIMissionSelect>();
        // Set before the pop-up so that OnShow can read it.
        self.m_missionData = missionData;
        CastleApplication.Singleton.mCurGameState.PopUpSubWindow( self );
    }

    private UIButton AddAnswerBtnCb( Transform trans, int index )
    {
        UIButton btn = UI_Extensions.FindChild<UIButton>( trans, "SelBtn" );
        // index is captured per button, so each button reports its own answer.
        btn.gameObject.AddChildComponentMouseClick(() =>
        {
            OnSel( index );
        } );
        return btn;
    }

    /// <summary>
    /// 刷新回答面板
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="index"></param>
    /// <param name="correct"></param>
    /// <param name="wrong">刷新错误提示（ 外部调用 ）</param>
    private void RefreshAnswer( Transform trans, int index, bool correct = false, bool wrong = false )
    {
        UILabel content = UI_Extensions.FindChild<UILabel>( trans, "Content" );
        Transform correctBg = trans.FindChild("CorrectBG");
        Transform wrongBg = trans.FindChild("WrongBG");
        Transform btn = trans.FindChild("SelBtn");

        content.text = Localization.Get( m_data.answers[index] );
        // Answers already picked for this mission, or a wrong answer just picked, show the wrong
        // background. A right pick shows the correct background. Any other answer keeps its button
        // clickable, and its text colour differs from answered items.
        if ( SingletonClass<SelectMission>.Singleton.IsSelected( m_missionData.id, index ) || wrong )
        {
            wrongBg.gameObject.SetActive( true );
            correctBg.gameObject.SetActive( false );
            btn.gameObject.SetActive( false );
            content.color = NGUIMath.HexToColor( 0x7D4412FF );
        }
        else
        {
            if ( correct )
            {
                wrongBg.gameObject.SetActive( false );
                correctBg.gameObject.SetActive( true );
                btn.gameObject.SetActive( false );
                content.color = NGUIMath.HexToColor( 0x7D4412FF );
            }
            else
            {
                wrongBg.gameObject.SetActive( false );
                correctBg.gameObject.SetActive( false );
                btn.gameObject.SetActive( true );
                content.color = NGUIMath.HexToColor( 0xB9725AFF );
            }
        }
    }

    /// <summary>
    /// 选择
    /// </summary>
    /// <param name="index"></param>
    private void OnSel( int index )
    {
        // Only the picked row is redrawn. All buttons are then disabled so that no second pick can
        // be made.
        m_selCorrect = SingletonClass<SelectMission>.Singleton.Select( SingletonClass<CastleMissionManager>.Singleton.CurrentChapter, m_missionData.id, index );
        RefreshAnswer( m_answerItems[index], index, m_selCorrect, !m_selCorrect );
        for ( int i = 0; i < m_answerButtons.Length; i++ )
        {
            m_answerButtons[i].enabled = false;
        }

        // Closes every popup, this dialog included, right after the pick.
        LoginState.Instance.CloseAllPopUpWindow();
        if ( m_selCorrect )
        {
            // 对
            UIMissionMissionBoard.finishedMissions.Add( m_missionData.id );
        }
        else
        {
            UIMissionMissionBoard.missionSelectWrong = true;
            // 错
            SingletonClass<UserData>.Singleton.Star -= m_missionData.star;
            if ( SingletonClass<UserData>.Singleton.Star < 0 )
                SingletonClass<UserData>.Singleton.Star = 0;
        }
    }
}
