/*
 * Lets the player choose which variant of a building group stands on the map, previewing each
 * variant in place before committing it through BuildingManager. Pop and Show both set the target
 * building and callback before the window opens, because OnShow reads them straight away. OnShow
 * clones one item per variant, loads a hidden building instance for every variant not already
 * placed, and selects the stored choice, or variant 0 when none is stored. OnItemClick switches
 * which instance is visible and OnConfirm commits the choice. OnHide then destroys every preview
 * instance except the one kept, and OnHideEffectPlayOver destroys the cloned items.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChangeBuilding : UIWindow
{

    /// <summary>
    /// m_item is the template that CreateItem clones; it is hidden in OnCreate, so only the clones
    /// ever show.
    /// </summary>
    private Transform m_introBoard;
    private Transform m_item;
    private UIButton m_btnClose;

    private UISprite m_unlockPayType;
    private UILabel m_unlockPayNum;
    private UILabel m_buildingName;
    private UILabel m_introPurchased;

    private Building m_buildingComponent;
    /// <summary>
    /// One Building per variant, indexed like m_items. The slot of the building already on the map
    /// holds m_buildingComponent itself rather than a copy.
    /// </summary>
    private Building[] m_buildingGroup;

    /// <summary>
    /// m_items and m_sel are parallel lists: entry i is the cloned item for variant i and its
    /// "Select" highlight child.
    /// </summary>
    private List<Transform> m_items = new List<Transform>();
    private List<Transform> m_sel = new List<Transform>();

    private System.Action m_callback;
    private int m_selIndex;

    /// <summary>
    /// Set when confirming opens the store, so that OnHideEffectPlayOver does not drop the callback
    /// during that hide.
    /// </summary>
    private bool m_isKeepCallback = false;
    /// <summary>
    /// True only after Show. It makes OnBackKey hide the window directly instead of closing a
    /// login-state popup.
    /// </summary>
    private bool m_isShow = false;

    override public void OnCreate()
    {
        base.OnCreate();
        m_btnClose = AddButtonClick("CloseBtn", OnBackKey);
        AddButtonClick("ConfirmBtn", OnConfirm);
        m_item = GetChildComponent<Transform>("Item");
        m_introBoard = GetChildComponent<Transform>("IntroBoard");
        m_unlockPayType = m_introBoard.FindChild<UISprite>("Icon");
        m_unlockPayNum = m_introBoard.FindChild<UILabel>("PayNum");
        m_introPurchased = m_introBoard.FindChild<UILabel>("Purchased");
        m_buildingName = m_introBoard.FindChild<UILabel>("Name");
        m_item.gameObject.SetActive(false);
    }

    override public void OnShow()
    {
        base.OnShow();
        // The close button is active only on the Pop path, so the resource HUD appears only then.
        if (m_btnClose.gameObject.activeSelf)
        {
            HudManager.Instance.ShowRes();
        }
        var buildingGroupData = BuildingManager.Singleton.BuildingGroups[(int)(m_buildingComponent.buildingGroup)];

        // CreateItem appends, so index i is the new item only because OnHideEffectPlayOver cleared
        // both lists after the previous showing.
        for (int i = 0; i < buildingGroupData.buildingCount; i++)
        {
            CreateItem(i);
            m_items[i].gameObject.SetActive(true);
            var icon = m_items[i].FindChild<UISprite>("Icon");
            icon.spriteName = buildingGroupData.buildingIconPref + (i + 1);
            icon.MakePixelPerfect();
        }

        for (int i = buildingGroupData.buildingCount; i < m_items.Count; i++)
        {
            m_items[i].gameObject.SetActive(false);
        }

        // Centres the row of items, spaced 100 units apart. With 3 variants, firstX = -300/2 + 50
        // = -100, giving -100, 0 and 100. With 4 variants it is -150, giving -150, -50, 50 and
        // 150.
        int firstX = -buildingGroupData.buildingCount * 100 / 2 + 50;

        for (int i = 0; i < buildingGroupData.buildingCount; i++)
        {
            m_items[i].LocalPositionX(firstX + i * 100);
            m_sel[i].gameObject.SetActive(false);
        }

        m_buildingGroup = new Building[buildingGroupData.buildingCount];
        // A negative stored selection means no variant has been chosen for this group yet.
        m_selIndex = BuildingManager.Singleton.GroupSelect[(int)(m_buildingComponent.buildingGroup)];

        if (m_selIndex >= 0)
        {
            // Putting the existing building into its own slot keeps the loop below from loading a
            // second copy of it.
            m_buildingGroup[m_selIndex] = m_buildingComponent;
        }

        for (int i = 0; i < m_buildingGroup.Length; i++)
        {
            if (m_buildingGroup[i] == null)
            {
                // Each empty slot gets a freshly loaded instance, sorted and hidden until the
                // player selects it.
                var buildingObject = Util.LoadBuildingPrefab(m_buildingComponent.buildingGroup, i, m_buildingComponent.gameObject);
                m_buildingGroup[i] = buildingObject.GetComponent<Building>();
                m_buildingGroup[i].SortImmediately();
                m_buildingGroup[i].SetActive(false);
            }
        }

        // With no stored choice, every slot was loaded. Variant 0 is previewed and the original
        // building is hidden; OnHide turns the original back on if nothing is confirmed.
        if (m_selIndex < 0)
        {
            m_selIndex = 0;
            OnItemClick(0);
            m_buildingComponent.SetActive(false);
        }

        m_sel[m_selIndex].gameObject.SetActive(true);
        RefreshSelectItem(m_selIndex);
    }

    override public void OnBackKey()
    {
        if (m_isShow)
        {
            HideWindow();
            m_isShow = false;
        }
        else
        {
            CastleApplication.Singleton.mCurGameState.ClosePopUpWindow();
        }

    }

    override public void OnHide()
    {
        base.OnHide();
        // Reactivating first undoes the hiding done on the no-selection path and by OnItemClick.
        m_buildingComponent.SetActive(true);
        for (int i = 0; i < m_buildingGroup.Length; i++)
        {
            // Whatever m_buildingComponent points to at hide time survives, and every other
            // instance is destroyed, including the old building after a confirmed change.
            if (m_buildingGroup[i] != null && m_buildingGroup[i] != m_buildingComponent)
            {
                m_buildingGroup[i].Destroy();
                m_buildingGroup[i] = null;
            }
        }
    }

    override public void OnHideEffectPlayOver()
    {
        base.OnHideEffectPlayOver();

        for (int i = 0; i < m_items.Count; i++)
        {
            Destroy(m_items[i].gameObject);
        }
        m_items.Clear();
        m_sel.Clear();
        // The callback is cleared after a normal close and kept only when OnConfirm sent the
        // player to the store; the flag resets either way.
        if (!m_isKeepCallback)
        {
            m_callback = null;
        }
        m_isKeepCallback = false;
        m_buildingGroup = null;
    }

    /// <summary>
    /// Popup form: shows the close button and the price board above the selected item.
    /// </summary>
    public static void Pop(Building buildingComponent, System.Action cb)
    {
        UIChangeBuilding w = UIWindowManager.Singleton.GetUIWindow<UIChangeBuilding>();
        w.m_btnClose.gameObject.SetActive(true);
        w.m_buildingComponent = buildingComponent;
        w.m_callback = cb;
        w.m_introBoard.gameObject.SetActive(true);
        LoginState.Instance.PopUpWindow(w);
    }

    public static void Show(Building buildingComponent, System.Action cb)
    {
        UIChangeBuilding w = UIWindowManager.Singleton.GetUIWindow<UIChangeBuilding>();
        // Without a close button the player leaves through Confirm. m_isShow routes OnBackKey to
        // HideWindow.
        w.m_btnClose.gameObject.SetActive(false);
        w.m_buildingComponent = buildingComponent;
        w.m_callback = cb;
        w.m_introBoard.gameObject.SetActive(false);
        w.m_isShow = true;
        w.ShowWindow();
    }

    /// <summary>
    /// The lambda uses the parameter i, so each clone reports its own variant index when clicked.
    /// </summary>
    private void CreateItem(int i)
    {
        m_items.Add(Util.CopyObject(m_item.gameObject, m_item.parent).transform);
        m_sel.Add(m_items[i].FindChild("Select"));
        m_items[i].gameObject.AddChildComponentMouseClick(() =>
        {
            OnItemClick(i);
        });
    }

    private void OnConfirm()
    {
        // Confirming the variant that is already stored only closes the window.
        if (m_selIndex != BuildingManager.Singleton.GroupSelect[(int)(m_buildingComponent.buildingGroup)])
        {
            bool isPay = false;
            // ChangeBuilding returns whether the change went through and sets isPay; when isPay
            // comes back true, the store is opened below.
            bool isOK = BuildingManager.Singleton.ChangeBuilding(m_buildingComponent.buildingGroup, m_selIndex, ref isPay);

            if (isOK)
            {
                // Reassigned before OnBackKey closes the window, so the hide cleanup keeps the
                // chosen instance and destroys the rest.
                m_buildingComponent = m_buildingGroup[m_selIndex];
                BuildingManager.Singleton.BuildingGroups[(int)m_buildingComponent.buildingGroup].buidingComponent = m_buildingComponent;
                // Copied first because the hide path can clear m_callback.
                var callback = m_callback;
                OnBackKey();
                // An inactive close button means the window came from Show.
                if (!m_btnClose.gameObject.activeSelf)
                {
                    HudManager.Instance.HideAllItem();
                }
                m_buildingComponent.Unlock();
                // With no callback to take over, the change is saved and uploaded here.
                if (callback != null)
                {
                    callback();
                }
                else
                {
                    BuildingManager.Singleton.SaveData();
                    UserData.Singleton.UploadUserData();
                }
            }
            if (isPay)
            {
                m_isKeepCallback = true;
                UIStore.Show("ChangeBuilding");
            }

        }
        else
        {
            OnBackKey();
        }
    }

    private void OnItemClick(int index)
    {
        Util.PlaySound("Button");
        m_selIndex = index;
        // Only the selected index is shown and animated. The others are hidden if loaded, and
        // their highlights are turned off.
        for (int i = 0; i < m_buildingGroup.Length; i++)
        {
            if (i == index)
            {
                m_sel[i].gameObject.SetActive(true);
                m_buildingGroup[i].SetActive(true);
                m_buildingGroup[i].PlayChangeBuildingAnim();
            }
            else
            {
                if (m_buildingGroup[i] != null)
                {
                    m_buildingGroup[i].SetActive(false);
                }
                m_sel[i].gameObject.SetActive(false);
            }
        }
        RefreshSelectItem(index);
    }

    private void RefreshSelectItem(int index)
    {
        // Moves the info board horizontally over the selected item.
        m_introBoard.LocalPositionX(m_items[index].localPosition.x);
        var buildingGroupData = BuildingManager.Singleton.BuildingGroups[(int)(m_buildingComponent.buildingGroup)];
        m_buildingName.text = Localization.Get("BuildingName" + buildingGroupData.id);
        m_introPurchased.gameObject.SetActive(false);
        m_unlockPayNum.gameObject.SetActive(false);
        m_unlockPayType.gameObject.SetActive(false);
        // A null price marks the whole group free. Otherwise an unlocked variant shows
        // "Purchased", and a locked one shows its price with a Coin or Star icon; other reward
        // types keep whatever sprite was set before.
        if (buildingGroupData.pay == null)
        {
            m_introPurchased.gameObject.SetActive(true);
            m_introPurchased.text = Localization.Get("Free");
        }
        else if (BuildingManager.Singleton.IsBuildingUnlock(m_buildingComponent.buildingGroup, index))
        {
            m_introPurchased.gameObject.SetActive(true);
            m_introPurchased.text = Localization.Get("Purchased");
        }
        else
        {
            m_unlockPayType.gameObject.SetActive(true);
            m_unlockPayNum.gameObject.SetActive(true);
            if (buildingGroupData.pay.Type == GameRewardType.Gold)
            {
                m_unlockPayType.spriteName = "Coin";
            }
            if (buildingGroupData.pay.Type == GameRewardType.Star)
            {
                m_unlockPayType.spriteName = "Star";
            }
            m_unlockPayNum.text = buildingGroupData.pay.Value.ToString();
        }
    }

}
