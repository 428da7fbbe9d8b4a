/*
 * Runs the bullet-training merge puzzle on a 4x4 board for one bullet type. SetBulletId loads that
 * bullet's Chessboard from GameManager and starts the state machine in Tick. The machine loops
 * through CheckMerge, DoMerge with a 0.5 s blink, and GenNewCell with a 0.5 s drop-in, until no
 * merge remains and it settles in WaitSwitch. There the board is saved and HandleInput lets the
 * player drag a cell onto another to swap them, or onto the Damage image to discard it, each for
 * one step of GameManager.sgRemainStep. Power is recomputed after every merge and refill and
 * written back to GameManager.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Config;

public class SubGamePanel : UIScene
{
    /// <summary>
    /// One view per board slot; ShowCell binds entry i to chessboard.arrCell[i].
    /// </summary>
    private CellShow[] arrCellShow = new CellShow[GameMath.ChessboardSize * GameMath.ChessboardSize];

    private Text txtPower;

    private Text txtPowerName;

    private Text txtPowerDesc;

    private Text txtStep;

    private Text txtMoney;

    /// <summary>
    /// Set while the buy-steps confirmation is open; it stops Tick and both buttons until the
    /// dialog answers.
    /// </summary>
    private bool pause;

    private bool isMousePressed;

    /// <summary>
    /// -1 when nothing is held, otherwise the index of the dragged cell; GetPressIndex can also
    /// yield -2 for the Damage image.
    /// </summary>
    private int currPressIndex = - 1;

    private Vector3 dragOffset;

    private int bulletId;

    private CfgBullet cfgBullet;

    private Chessboard chessboard;

    private Status currStatus = Status.None;

    /// <summary>
    /// Seconds spent in the current status; every transition resets it to 0, and several states use
    /// exactly 0 to detect their first tick.
    /// </summary>
    private float currStatusTime;

    private Image imageDamage;

    private Image ImageGr;

    public override string PrefabPath
    {
        get
        {
            return "UI/Panel/Main/SubGamePanel";
        }
    }

    public override SceneGroup Group
    {
        get
        {
            return SceneGroup.FIRST;
        }
    }

    protected override void OnUIResLoaded()
    {
        rootTransform.Find("BtnClose").GetComponent<Button>().onClick.AddListener(BtnCloseClick);
        dragOffset = new Vector3(Screen.width * 0.5f, Screen.height);

        // Children are named Image1 to Image16, so the loop is 1-based while the array is 0-based.
        for (int i = 1; i <= arrCellShow.Length; i++)
        {
            arrCellShow[i - 1] = new CellShow();
            arrCellShow[i - 1].imgBg = rootTransform.Find("Group/Image" + i).GetComponent<Image>();
            arrCellShow[i - 1].imgGr = rootTransform.Find("Group/Image" + i + "/Gr").GetComponent<Image>();
        }

        imageDamage = rootTransform.Find("Damage").GetComponent<Image>();
        txtPower = rootTransform.Find("Power/Text").GetComponent<Text>();
        txtPowerName = rootTransform.Find("Power/Name").GetComponent<Text>();
        txtPowerDesc = rootTransform.Find("Power/Desc").GetComponent<Text>();
        txtStep = rootTransform.Find("Step/Text").GetComponent<Text>();
        txtStep.text = GameManager.Instance.sgRemainStep.ToString();
        txtMoney = rootTransform.Find("Money/Text").GetComponent<Text>();
        txtMoney.text = GameManager.Instance.goldNum.ToString();
        rootTransform.Find("Step").GetComponent<Button>().onClick.AddListener(BtnAddStepClick);
        ImageGr = rootTransform.Find("Power/ImageGr").GetComponent<Image>();
        SoundSystem.Instance.PlayBGMusic("Bgm02");
    }

    void BtnCloseClick()
    {
        if (pause)
        {
            return;
        }
        UIManager.Instance.CloseScene(this);
        SoundSystem.Instance.PlayUI("button_02");

        // The close path assumes a BulletPanel is found, since the result is used without a check.
        BulletPanel ui = UI.UIManager.Instance.FindScene<BulletPanel>();
        ui.RefreshUI();
    }

    void BtnAddStepClick()
    {
        if (pause)
        {
            return;
        }
        pause = true;
        int needMoney = 400;
        ConfirmPanel.OpenWith("是否花费" + needMoney + "爱心换" + GameMath.SGStepSellNumOnce + "训练点？", (bool isOk) =>
        {
            // pause is cleared for either answer before the gold check, so a declined or
            // unaffordable purchase also unblocks the panel.
            pause = false;
            if (isOk)
            {
                if (GameManager.Instance.goldNum < needMoney)
                {
                    SysInfoPanel.OpenWith("爱心不足，需要" + needMoney, 1f);
                    return;
                }
                // Gold is checked only after confirmation. A purchase adds SGStepSellNumOnce
                // steps, takes needMoney, saves at once and refreshes the main panel too.
                GameManager.Instance.sgRemainStep += GameMath.SGStepSellNumOnce;
                GameManager.Instance.goldNum -= needMoney;
                GameManager.Instance.SaveData();
                txtStep.text = GameManager.Instance.sgRemainStep.ToString();
                txtMoney.text = GameManager.Instance.goldNum.ToString();

                MainPanel mainPanel = Singleton<UIManager>.Instance.FindScene<MainPanel>();
                mainPanel.UpdateInfo();
            }
        });
    }
    public void SetBulletId(int id)
    {
        bulletId = id;
        cfgBullet = CfgBullet.Get(bulletId);
        chessboard = GameManager.Instance.GetChessboard(bulletId);
        ShowCell();
        // Starting at CheckMerge resolves any merges already on the loaded board before input is
        // accepted.
        currStatus = Status.CheckMerge;
        currStatusTime = 0f;
        UpdatePower();

        txtPowerName.text = cfgBullet.name;
        txtPowerDesc.text = cfgBullet.desc;
        ImageGr.overrideSprite = ResManager.Instance.GetSprite("BulletBody/" + cfgBullet.icon);
    }

    void UpdatePower()
    {
        int p = chessboard.GetPower();
        GameManager.Instance.SetBulletPower(bulletId, p);
        // The shown value is read back from GameManager by bullet id, so it reflects the
        // SetBulletPower call just above.
        txtPower.text = GameMath.GetBulletPower(cfgBullet).ToString();
    }

    protected override void OnClose()
    {
        SoundSystem.Instance.PlayBGMusic("Bgm01");
        base.OnClose();
    }

    void ShowCell()
    {
        for (int i = 0; i < arrCellShow.Length; i++)
        {
            ChessboardCell c = chessboard.arrCell[i];
            arrCellShow[i].cell = c;
            // Sprites are chosen by name from level and type; level 2, for example, gives
            // UIRes/BgPopGroup2. The colour reset clears any blink alpha left from DoMerge.
            arrCellShow[i].imgBg.overrideSprite = ResManager.Instance.GetSprite("UIRes/BgPopGroup" + c.level);
            arrCellShow[i].imgGr.overrideSprite = ResManager.Instance.GetSprite("Item/Icn" + ChessboardCell.GetBodyResEx(arrCellShow[i].cell.type) + "00" + arrCellShow[i].cell.level);
            arrCellShow[i].imgBg.color = Color.white;
            arrCellShow[i].imgBg.rectTransform.anchoredPosition = arrCellShow[i].GetPos();
        }
    }

    // 更新合并的组的级别，图片等表现
    void UpdateCellLevel()
    {
        for (int i = 0; i < arrCellShow.Length; i++)
        {
            // The panel reads mergeFlag this way: above 0 for a cell whose level changed, 0 for a
            // cell being regenerated, below 0 for an untouched cell.
            if (arrCellShow[i].cell.mergeFlag <= 0)
            {
                continue;
            }
            arrCellShow[i].imgBg.overrideSprite = ResManager.Instance.GetSprite("UIRes/BgPopGroup" + arrCellShow[i].cell.level);
            arrCellShow[i].imgGr.overrideSprite = ResManager.Instance.GetSprite("Item/Icn" + ChessboardCell.GetBodyResEx(arrCellShow[i].cell.type) + "00" + arrCellShow[i].cell.level);
            arrCellShow[i].imgBg.color = Color.white;
        }
    }

    // 让新生成的组弹出表现
    void SetToNewCellPos()
    {
        for (int i = 0; i < arrCellShow.Length; i++)
        {
            if (arrCellShow[i].cell.mergeFlag != 0)
            {
                continue;
            }
            Vector2 pos = arrCellShow[i].GetPos();
            // New cells start at y 290, above row 0 at y 170, and fall into place during
            // GenNewCell.
            pos.y = 290;
            arrCellShow[i].imgBg.rectTransform.anchoredPosition = pos;
        }
    }

    // 更新组的类型，图片等表现
    void UpdateCellType()
    {
        for (int i = 0; i < arrCellShow.Length; i++)
        {
            if (arrCellShow[i].cell.mergeFlag != 0)
            {
                continue;
            }
            arrCellShow[i].imgBg.overrideSprite = ResManager.Instance.GetSprite("UIRes/BgPopGroup" + arrCellShow[i].cell.level);
            arrCellShow[i].imgGr.overrideSprite = ResManager.Instance.GetSprite("Item/Icn" + ChessboardCell.GetBodyResEx(arrCellShow[i].cell.type) + "00" + arrCellShow[i].cell.level);
            arrCellShow[i].imgBg.color = Color.white;
        }
    }

    void SwitchCell(int index1, int index2)
    {
        // Only the two cells' row and column are swapped; each view keeps its array index, and its
        // position follows from the new coordinates through GetPos.
        int row = arrCellShow[index1].cell.row;
        int col = arrCellShow[index1].cell.col;
        arrCellShow[index1].cell.row = arrCellShow[index2].cell.row;
        arrCellShow[index1].cell.col = arrCellShow[index2].cell.col;
        arrCellShow[index2].cell.row = row;
        arrCellShow[index2].cell.col = col;
        arrCellShow[index1].imgBg.rectTransform.anchoredPosition = arrCellShow[index1].GetPos();
        arrCellShow[index2].imgBg.rectTransform.anchoredPosition = arrCellShow[index2].GetPos();
    }

    int GetPressIndex()
    {
        // Hits are examined in order, and the first one that is a cell background or the Damage
        // image decides: a cell index, -2 for Damage, or -1 for neither.
        List<RaycastResult> resultList = UIManager.Instance.GetOverUITargets(Input.mousePosition);
        for (int i = 0; i < resultList.Count; i++)
        {
            for (int j = 0; j < arrCellShow.Length; j++)
            {
                if (resultList[i].gameObject == arrCellShow[j].imgBg.gameObject)
                {
                    return j;
                }
            }

            if (resultList[i].gameObject == imageDamage.gameObject)
            {
                return -2;
            }
        }
        return -1;
    }

    class CellShow
    {
        public Image imgBg;
		public Image imgGr;
        public ChessboardCell cell;
       
        /// <summary>
        /// Shared scratch value; returning the struct copies it, so a later call does not change a
        /// position already returned.
        /// </summary>
        private static Vector2 tempPos;
        public Vector2 GetPos()
        {
            // Columns are 116 apart and rows 117 apart: col 0 to 3 gives x -174 to 174, and row 0
            // to 3 gives y 170 to -181.
            tempPos.x = cell.col * 116 - 174;
            tempPos.y = 170 - cell.row * 117;
            return tempPos;
        }
    }

    enum Status
    {
        None = -1,
        CheckMerge = 0,
        DoMerge = 1,
        GenNewCell = 2,
        WaitSwitch = 3,
    }

    public override void Tick(float delta)
    {
        if (pause)
        {
            return;
        }

        switch (currStatus)
        {
            case Status.CheckMerge:
                if (chessboard.CheckMerge())
                {
                    currStatus = Status.DoMerge;
                }
                else
                {
                    currStatus = Status.WaitSwitch;
                }
                currStatusTime = 0f;
                // Returning before the time is advanced lets the next state start at exactly 0.
                return;
            case Status.DoMerge:
                if (currStatusTime == 0f)
                {
                    SoundSystem.Instance.PlaySpeech("hit_03");
                }
                if (currStatusTime <= 0.5f)
                {
                    for (int i = 0; i < arrCellShow.Length; i++)
                    {
                        ChessboardCell cell = arrCellShow[i].cell;
                        if (cell.mergeFlag < 0)
                        {
                            continue;
                        }
                        // A triangle wave with a period of 0.25 s: alpha is 1 at t = 0, 0 at 0.125
                        // and back to 1 at 0.25, so flagged cells blink twice; cells with a
                        // negative mergeFlag are skipped.
                        float a = Math.Abs(currStatusTime % 0.25f - 0.125f) * 8;
                        arrCellShow[i].imgBg.color = new Color(1f, 1f, 1f, a);
                    }
                }
                else if (currStatusTime > 0.5f)
                {
                    //合并动画 -> 更新组的级别及图片
                    currStatus = Status.GenNewCell;
                    currStatusTime = 0f;
                    // After the blink the board merges, the changed cells get new sprites, and
                    // power is updated.
                    chessboard.DoMerge();
                    UpdateCellLevel();
                    UpdatePower();
                    return;
                }
                break;
            case Status.GenNewCell:
                if (currStatusTime == 0f)
                {
                    //生成新的组
                    chessboard.GenNewCell();
                    SetToNewCellPos();
                    UpdateCellType();
                    UpdatePower();
                }
                else if (currStatusTime <= 0.5f)
                {
                    Vector2 pos = Vector2.zero;
                    for (int i = 0; i < arrCellShow.Length; i++)
                    {
                        pos = arrCellShow[i].GetPos();
                        if (arrCellShow[i].imgBg.rectTransform.anchoredPosition.y <= pos.y)
                        {
                            arrCellShow[i].imgBg.rectTransform.anchoredPosition = pos;
                        }
                        else
                        {
                            // Cells fall 918 units per second (153 * 6) and snap to their slot
                            // once at or below it; a row-0 cell falls its 120 units in about 0.13
                            // s.
                            arrCellShow[i].imgBg.rectTransform.anchoredPosition += Vector2.down * (delta * 153 * 6);
                        }
                    }
                }
                else if (currStatusTime > 0.5f)
                {
                    // 生成组完成后 再次检测合并
                    chessboard.ClearMergeFlag();
                    if (chessboard.CheckMerge())
                    {
                        currStatus = Status.DoMerge;
                    }
                    else
                    {
                        currStatus = Status.WaitSwitch;
                    }
                    currStatusTime = 0f;
                    return;
                }
                break;
            case Status.WaitSwitch:
                if (currStatusTime == 0f)
                {
                    // The board is saved once per settle, on the first WaitSwitch tick.
                    GameManager.Instance.SaveChessboard(bulletId, chessboard);
                }
                HandleInput();
                if (currStatus != Status.WaitSwitch)
                {
                    currStatusTime = 0f;
                    return;
                }
                break;
        }
        currStatusTime += delta;
    }

    void HandleInput()
    {
        if (!isMousePressed && Input.GetMouseButtonDown(0))
        {
            currPressIndex = GetPressIndex();
            // Only presses on a cell start a drag; presses on the Damage image or on empty space
            // are ignored.
            if (currPressIndex >= 0)
            {
                if (GameManager.Instance.sgRemainStep <= 0)
                {
                    SysInfoPanel.OpenWith("剩余训练步数不足，购买或通关将获得新步数", 1f);
                    // With no steps left a message is shown and no drag starts, so the release
                    // branch is skipped.
                    return;
                }
                isMousePressed = true;
                SoundSystem.Instance.PlaySpeech("button_02");
                // Moving the icon under rootTransform lets it follow the pointer independently of
                // its background cell.
                arrCellShow[currPressIndex].imgGr.transform.SetParent(rootTransform);
            }
        }
        else if (isMousePressed && Input.GetMouseButtonUp(0))
        {
            isMousePressed = false;
            // The icon goes back under its background and is recentred before the drop target is
            // checked.
            arrCellShow[currPressIndex].imgGr.transform.SetParent(arrCellShow[currPressIndex].imgBg.transform);
            arrCellShow[currPressIndex].imgGr.transform.localPosition = Vector3.zero;
            int currOverIndex = GetPressIndex();
            // Dropping on another cell swaps the two for one step and re-checks merges; dropping
            // on the same cell or on empty space costs nothing.
            if (currOverIndex >= 0 && currOverIndex != currPressIndex)
            {
                //交换两个组
                GameManager.Instance.sgRemainStep--;
                txtStep.text = GameManager.Instance.sgRemainStep.ToString();
                SwitchCell(currPressIndex, currOverIndex);
                currStatus = Status.CheckMerge;
            }
            else if (currOverIndex == -2)
            {
                //删除这个组
                GameManager.Instance.sgRemainStep--;
                txtStep.text = GameManager.Instance.sgRemainStep.ToString();
                ChessboardCell cell = arrCellShow[currPressIndex].cell;
                // Flags are cleared and this cell is set to 0, the value that the sprite and drop
                // steps of GenNewCell treat as regenerated; GenNewCell then refills it.
                chessboard.ClearMergeFlag();
                cell.mergeFlag = 0;
                currStatus = Status.GenNewCell;

                SoundSystem.Instance.PlayUI("drop");
            }
            currPressIndex = -1;
        }
        else if (isMousePressed)
        {
            //拖动组（组那张图看起来被拖动）
            Vector3 pos = Input.mousePosition - dragOffset;
            pos *= UIManager.Instance.ratioWithScreen;
            arrCellShow[currPressIndex].imgGr.transform.localPosition = pos;
        }
    }
}
