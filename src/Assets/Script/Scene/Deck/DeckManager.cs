/*
 * Loads the user's units and deck from the server and runs the deck-editing screen. Each page's
 * deck is held as a list of unit ids, and the displayed page is always the one being edited. Every
 * edit works the same way: it copies the current page's list, changes the copy, validates it
 * through deckErrorDialog, and only then commits it. After committing, it rebuilds the slot nodes,
 * the type counter and the list of unused units. Saving compares every page against a snapshot
 * taken at load or at the last save. It waits on a dialog whose buttons set saveOk, then posts all
 * pages joined into one string.
 */
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using UnityEngine.UI;
using System.Text;

public class DeckManager : MonoBehaviour
{
    /// <summary>
    /// Number of deck pages; sizes deckNodeList and bounds the per-page loops in Initialize,
    /// UnitReload and AllReload.
    /// </summary>
    public static readonly int deckPageMax = 5;
    /// <summary>
    /// Slots per page: DeckNodeUpdate always shows this many nodes, filling slots past the deck's
    /// length with empty nodes, and the append paths refuse to grow a page beyond it.
    /// </summary>
    public static readonly int deckSetMax = 12;

    /// <summary>
    /// Zero-based page index backed by the snap scroll: reading returns its hIndex, writing scrolls
    /// to that page. Server deck numbers are one-based, so deck_no 3 is page 2.
    /// </summary>
    public int nowDeckPage
    {
        get
        {
            return recordScrollManager.snapScrollRect.hIndex;
        }
        set
        {
            recordScrollManager.SnapScrollRect(value, true);
        }
    }

    /// <summary>
    /// One list of unit ids per page; the id at index 0 is the leader, since DeckNodeUpdate marks
    /// slot 0 with SetLeader(true).
    /// </summary>
    [Header("----- デッキ -----")]
    private List<List<int>> deckList = new List<List<int>>();
    /// <summary>
    /// Baseline for CheckDeckString's change detection, rebuilt as a deep copy after loading and
    /// after each successful save.
    /// </summary>
    private List<List<int>> initializeDeckList = new List<List<int>>();
    // ここに格納されている数はスクロール上の数
    private List<DropUnitNode>[] deckNodeList = new List<DropUnitNode>[deckPageMax];

    /// <summary>
    /// True when the current selection was opened with type 0; passed back as errorFilter when drag
    /// mode is re-entered after an in-deck swap.
    /// </summary>
    [Header("----- ドラッグ -----")]
    private bool selectionContentType = true;
    /// <summary>
    /// Set only through ChengeDragMode. While true, DragStartCall accepts drags and SelectUnitNode
    /// swaps units instead of showing the back node.
    /// </summary>
    public bool dragActive = false;
    public DragUnitNode dragNode;
    /// <summary>
    /// Node the current drag began on, or null when no drag is running; DropCall and EndDragCall do
    /// nothing while it is null.
    /// </summary>
    [HideInInspector]
    public DropUnitNode startDropNode;
    public Transform dragObjeParent;
    /// <summary>
    /// Holds the unit picked in SelectDeckUnit. ChengeDragMode tries its id in each slot to set
    /// warnings, and SelectUnitNode swaps it with a clicked deck unit.
    /// </summary>
    public DropUnitNode chengeDropNode;
    public Image mainScrollImage;
    public ContentSizeFitter scrollContentSizeFitter;
    public DeckBackNode deckBackNode;
    public Transform[] deckBackNodeParent;

    /// <summary>
    /// NodeAnimation uses one of these per animated node, so the array needs at least as many
    /// entries as any animation passes (two in every call here).
    /// </summary>
    [Header("----- アニメーション -----")]
    [SerializeField]
    UnitNodeBase[] dragAnimationNodes;
    [SerializeField]
    GameObject animationingFilter;

    /// <summary>リーダー情報引き継ぎ用</summary>
    int initializeDeckNo;
    [SerializeField]
    DeckSortManager deckSortManager;
    [SerializeField]
    DropUnitNode deckNodePrefab;
    [SerializeField]
    Transform[] deckNodeContent;
    [SerializeField]
    DeckKomaCounter deckKomaCounter;
    [SerializeField]
    RecordScrollManager recordScrollManager;
    [SerializeField]
    DeckErrorDialog deckErrorDialog;

    [Header("----- ユニット一覧 -----")]
    [SerializeField]
    UnitListNode unitListNodePrefab;
    [SerializeField]
    Transform unitListNodeContent;
    private List<UnitListNode> unitListNodeList = new List<UnitListNode>();

    [Header("----- その他 -----")]
    [SerializeField]
    GameObject selectionContent;
    [HideInInspector]
    public List<UserUnitDto> userUnitList;
    [HideInInspector]
    public UserDeckDto userDeck;
    [SerializeField]
    StatusDialog statusDialog;
    [SerializeField]
    DialogOpenClose deckSaveDialog;
    [SerializeField]
    GameObject[] deckSaveDialogButtons;
    [SerializeField]
    DialogOpenClose deckTutorialDialog;
    [SerializeField]
    GameObject[] selectionContentTypeObje;

    /// <summary>
    /// Dialog result polled by CheckDeckString: 0 while waiting, 1 to save, -1 to stop, -2 to skip
    /// saving but still finish.
    /// </summary>
    int saveOk = 0;

    /// <summary>
    /// The scroll manager stays disabled until data arrives, so no page logic runs against an empty
    /// deckList. On success the lists are also stored in DataManager and Initialize runs. On
    /// failure the request only logs, and the scroll stays disabled.
    /// </summary>
    private void Start()
    {
        recordScrollManager.enabled = false;
        new JsonController<DataJson>(
        JALNEDOR.Url.Data("GetUserUnit"),
        (j) =>
        {
            userUnitList = DataManager.UserUnit = j.userUnitList;
            userDeck = DataManager.UserDeckDto = j.userDeck;
            Initialize();
        },
        () =>
        {
            Debug.Log("ロード失敗！");
        },
        "generate_id", MainManager.User.GenerateId
        );
    }

    /// <summary>
    /// Uses the one-based deck_no both as the saved-deck marker and, minus one, as the starting
    /// page. Page callbacks are attached only after every page has nodes, and scrolling is
    /// re-enabled last.
    /// </summary>
    private void Initialize()
    {
        initializeDeckNo = userDeck.deck_no;
        nowDeckPage = userDeck.deck_no - 1;
        deckList = UserDeckDto.DeckListToInt(userDeck.deckList);
        InitializeDeckBackUp();
        for (int i = 0; i < deckPageMax; i++)
        {
            DeckNodeUpdate(i, deckList);
        }
        recordScrollManager.updatePageAction = DeckPageUpdate;
        recordScrollManager.snapScrollRect.dragStartAction = RefreshDeckBackNode;
        // Starts outside selection mode and clears every slot warning; this reads
        // chengeDropNode.userUnitDto, so that node must already carry a dto.
        ChengeDragMode(false);
        recordScrollManager.enabled = true;

        // The tutorial flag is written as 1 before the dialog opens, so the tutorial is offered at
        // most once per device even when no dialog is assigned.
        const string tutoKeyDeck = "deckTutoKeySave";
        var value = PlayerPrefs.GetInt(tutoKeyDeck, 0);
        if (value == 0)
        {
            PlayerPrefs.SetInt(tutoKeyDeck, 1);
            PlayerPrefs.Save();
            if (deckTutorialDialog)
            {
                deckTutorialDialog.Open();
            }
        }
    }

    /// <summary>
    /// Replaces the baseline with a fresh deep copy of every page. Later edits to deckList then
    /// leave it untouched until the next successful save calls this again.
    /// </summary>
    private void InitializeDeckBackUp()
    {
        initializeDeckList = new List<List<int>>();
        var len = deckList.Count;
        for (int i = 0; i < len; i++)
        {
            var count = deckList[i].Count;
            int[] initArray = new int[count];
            deckList[i].CopyTo(initArray);
            // int で値を持っているのでコピーを作成しないと、
            // 参照が同じになって初期から更新してしまう
            // 更新時の元データとするには values に保存しない
            initializeDeckList.Add(new List<int>(initArray));
        }
    }

    /// <summary>
    /// Saves with no completion callback and hakiAllow false.
    /// </summary>
    public void SaveDeckCall()
    {
        SaveDeck();
    }

    /// <summary>
    /// finish runs only when nothing changed, when the dialog chose -2, or after a successful save.
    /// It does not run on cancel, failed validation or a network error.
    /// </summary>
    public void SaveDeck(Action finish = null, bool hakiAllow = false)
    {
        StartCoroutine(CheckDeckString(finish, hakiAllow));
    }

    /// <summary>
    /// A page counts as changed when its length differs or any position holds another id. For
    /// example, baseline [1,2,3] against [1,3,2] differs at index 1.
    /// </summary>
    private IEnumerator CheckDeckString(Action finish, bool hakiAllow)
    {
        bool[] chengedDeckIndex = new bool[deckList.Count];
        bool chengeF = false;
        for (int i = 0; i < deckList.Count; i++)
        {
            if (deckList[i].Count != initializeDeckList[i].Count)
            {
                chengedDeckIndex[i] = true;
                chengeF = true;
            }
            else
            {
                bool unitChenge = false;
                for (int i2 = 0; i2 < deckList[i].Count; i2++)
                {
                    if (deckList[i][i2] != initializeDeckList[i][i2])
                    {
                        unitChenge = true;
                        break;
                    }
                }
                if (unitChenge)
                {
                    chengedDeckIndex[i] = true;
                    chengeF = true;
                }
            }
        }

        // Only moving to another page also counts as a change. With saved deck 1 and page 1 shown,
        // 1 - 1 != 1, so the dialog opens; with nothing changed, control goes straight to finish.
        if (chengeF || initializeDeckNo - 1 != nowDeckPage)
        {
            // hakiAllow picks which of the two dialog buttons is visible: index 0 when false,
            // index 1 when true.
            deckSaveDialogButtons[0].SetActive(!hakiAllow);
            deckSaveDialogButtons[1].SetActive(hakiAllow);
            saveOk = 0;
            deckSaveDialog.Open();
            while (saveOk == 0)
            {
                // ダイアログの表示終了を待つ
                yield return null;
            }
            deckSaveDialog.Close();
            // -1 ends the coroutine without calling finish.
            if (saveOk == -1)
            {
                // クローズ以外
                yield break;
            }

            // -2 skips validation and the request, leaving deckList and the baseline as they are,
            // and falls through to finish.
            if (saveOk != -2)
            {
                // 保存できるかの確認
                var checkInt = deckErrorDialog.SetInfo(deckList[nowDeckPage], true);
                // Only the displayed page is passed to the check; a positive count ends the
                // coroutine without saving and without calling finish.
                if (checkInt > 0)
                {
                    yield break;
                }

                // Each page becomes one string via IntToDeckList, and the strings are joined by
                // '#' with no trailing separator, so five pages give four separators.
                StringBuilder saveData = new StringBuilder();
                const char splitKey = '#';
                List<string> deckData = UserDeckDto.IntToDeckList(deckList);

                for (int i = 0; i < deckData.Count; i++)
                {
                    saveData.Append(deckData[i]);
                    if (i < (deckData.Count - 1))
                    {
                        saveData.Append(splitKey);
                    }
                }

                // The request completes through callbacks; these flags let the coroutine poll each
                // frame until one of them clears wait.
                bool error = false;
                bool wait = true;
                new JsonController<DataJson>(
                    JALNEDOR.Url.Data("SetDeck"),
                    true,
                    (j) =>
                    {
                        wait = false;
                    },
                    () =>
                    {
                        error = true;
                        wait = false;
                    },
                    "generate_id", MainManager.User.GenerateId,
                    "deck_no", nowDeckPage + 1,
                    "deckData", saveData.ToString()
                    );
                while (wait)
                {
                    yield return null;
                }

                // On failure the baseline and saved deck number stay unchanged, so a later save
                // still detects the same changes.
                if (error)
                {
                    yield break;
                }

                // Success makes the displayed page the saved deck (one-based), refreshes the
                // baseline, and stores the string form in DataManager so the next comparison
                // starts clean.
                initializeDeckNo = DataManager.UserDeckDto.deck_no = (nowDeckPage + 1);
                InitializeDeckBackUp();
                DataManager.UserDeckDto.deckList = UserDeckDto.IntToDeckList(deckList);
            }
        }

        if (finish != null)
        {
            finish();
        }
    }


    /// <summary>
    /// Dialog button handler; any nonzero saveOk ends the wait loop in CheckDeckString.
    /// </summary>
    public void DeckSaveOK()
    {
        saveOk = 1;
    }

    public void DeckSaveNotOK()
    {
        saveOk = -1;
    }

    public void DeckSaveHaki()
    {
        saveOk = -2;
    }

    // デッキの表示するページが切り替わった際の処理
    public void DeckPageUpdate()
    {
        // Re-applying the current dragActive recomputes slot warnings for the newly shown page,
        // since ChengeDragMode only touches nowDeckPage's nodes.
        UnitListNodeUpdate();
        ChengeDragMode(dragActive);
        RefreshDeckBackNode();
        ScrollDailogReActive();
        deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
    }

    /// <summary>
    /// Disables the scroll's ContentSizeFitter for one frame and re-enables it on the next, so the
    /// layout is recalculated. finish runs after the re-enable, once positions have settled.
    /// </summary>
    public void ScrollDailogReActive(Action finish = null)
    {
        StartCoroutine(ReActiveWait(finish));
    }

    IEnumerator ReActiveWait(Action finish)
    {
        yield return null;
        scrollContentSizeFitter.enabled = false;
        yield return null;
        scrollContentSizeFitter.enabled = true;
        if (finish != null)
        {
            finish();
        }
    }

    public bool GetDragging()
    {
        return recordScrollManager.snapScrollRect.GetDragging();
    }

    /// <summary>
    /// Ignored while the scroll is being dragged. type decides which selectionContentTypeObje is
    /// active and, when 0, enables the per-slot error preview.
    /// </summary>
    public void SelectDeckUnit(int id, int type)
    {
        if (GetDragging())
        {
            return;
        }

        for (int i = 0; i < selectionContentTypeObje.Length; i++)
        {
            selectionContentTypeObje[i].SetActive(i == type);
        }
        RefreshDeckBackNode();
        chengeDropNode.SetInfo(this, GetUserUnitDto(id));
        chengeDropNode.inDeck = false;
        selectionContentType = type == 0;
        ChengeDragMode(true, selectionContentType);
    }

    /// <summary>
    /// Switches between browsing and selection: the scroll, its drag, the page-move objects and the
    /// main raycast are disabled while selection is active. Each filled slot is tested by putting
    /// the chosen unit into it. For example, page [4,7,9] with unit 12 checks [4,12,9] for slot 1;
    /// empty slots never get a warning.
    /// </summary>
    private void ChengeDragMode(bool value, bool errorFilter = true)
    {
        dragActive = value;
        selectionContent.gameObject.SetActive(dragActive);
        recordScrollManager.enabled = !dragActive;
        recordScrollManager.snapScrollRect.dragIgnore = dragActive;
        recordScrollManager.dragOffObjs.SetActive(!dragActive);
        mainScrollImage.raycastTarget = !dragActive;
        var chengeDragUnitId = chengeDropNode.userUnitDto.id;
        for (int i = 0; i < deckNodeList[nowDeckPage].Count; i++)
        {
            if (value && errorFilter && i < deckList[nowDeckPage].Count)
            {
                var checkList = new List<int>(deckList[nowDeckPage]);
                checkList[i] = chengeDragUnitId;
                int error = DeckErrorDialog.CheckDeck(checkList, false);
                deckNodeList[nowDeckPage][i].SetNotDropWaring(error > 0);
            }
            else
            {
                deckNodeList[nowDeckPage][i].SetNotDropWaring(false);
            }
        }
        unitListNodeContent.gameObject.SetActive(!dragActive);
        ScrollDailogReActive();
    }

    /// <summary>
    /// Linear search by id. When nothing matches, it logs and returns the first entry, so
    /// userUnitList must hold at least one unit.
    /// </summary>
    private UserUnitDto GetUserUnitDto(int id)
    {
        for (int i = 0; i < userUnitList.Count; i++)
        {
            if (userUnitList[i].id == id)
            {
                return userUnitList[i];
            }
        }
        Debug.Log("not find deck unit   id = " + id);
        return userUnitList[0];
    }

    /// <summary>
    /// Reuses pooled nodes for the page and creates more only until there are deckSetMax of them.
    /// Slots up to the deck's length show units, with slot 0 as leader, and the rest show empty.
    /// Every node is marked inDeck, which DropCall uses to tell deck slots from other nodes.
    /// </summary>
    public void DeckNodeUpdate(int page, List<List<int>> deckList)
    {
        int i = 0;
        // ここ作成の最中に参照して変なチラ付きをされると嫌だから一旦非表示
        deckNodeContent[page].gameObject.SetActive(false);
        if (deckNodeList[page] == null)
        {
            deckNodeList[page] = new List<DropUnitNode>();
        }
        for (; i < deckSetMax; i++)
        {
            DropUnitNode node = null;
            if (i < deckNodeList[page].Count)
            {
                node = deckNodeList[page][i];
            }
            else
            {
                node = Instantiate(deckNodePrefab);
                deckNodeList[page].Add(node);
            }
            node.transform.SetParent(deckNodeContent[page]);
            node.transform.localScale = Vector3.one;
            if (i < deckList[page].Count)
            {
                node.SetInfo(this, GetUserUnitDto(deckList[page][i]));
                node.SetLeader(i == 0);
            }
            else
            {
                node.SetInfoEmpty(this);
            }
            node.inDeck = true;
            node.gameObject.SetActive(true);
        }

        // Runs only when the pool holds more than deckSetMax nodes, hiding the surplus.
        for (; i < deckNodeList[page].Count; i++)
        {
            deckNodeList[page][i].gameObject.SetActive(false);
        }
        deckNodeContent[page].gameObject.SetActive(true);
    }

    /// <summary>
    /// Lists every owned unit not on the displayed page, reusing pooled nodes in order; i counts
    /// the nodes shown. After sorting, sibling order fixes the on-screen order, and leftover pooled
    /// nodes are hidden.
    /// </summary>
    public void UnitListNodeUpdate()
    {
        var page = nowDeckPage;
        int i = 0;
        var sortList = new List<UnitListNode>();
        for (int i2 = 0; i2 < userUnitList.Count; i2++)
        {
            // デッキ上で使用しているやつは非表示
            if (deckList[page].Contains(userUnitList[i2].id))
            {
                continue;
            }
            UnitListNode node = null;
            if (i < unitListNodeList.Count)
            {
                node = unitListNodeList[i];
            }
            else
            {
                node = Instantiate(unitListNodePrefab);
                unitListNodeList.Add(node);
            }
            sortList.Add(node);
            node.transform.SetParent(unitListNodeContent);
            node.transform.localScale = Vector3.one;
            node.SetDeckUsed(this, userUnitList[i2]);
            node.SetInfo(this, userUnitList[i2]);
            node.gameObject.SetActive(true);
            i++;
        }
        // Every sort puts the larger key first and breaks ties by ascending unitId. For example,
        // chara_id 5 against 3 gives 3 - 5 = -2, so the chara_id 5 unit comes first.
        if (deckSortManager.deckSortType == DeckSortManager.DeckSortType.id)
        {
            sortList.Sort((a, b) =>
            {
                var mstUnit1 = DataManager.GetMstUnit(a.userUnitDto.unitId);
                var mstUnit2 = DataManager.GetMstUnit(b.userUnitDto.unitId);
                if (mstUnit1.chara_id != mstUnit2.chara_id)
                {
                    return mstUnit2.chara_id - mstUnit1.chara_id;
                }
                return a.userUnitDto.unitId - b.userUnitDto.unitId;
            });
        }
        else if (deckSortManager.deckSortType == DeckSortManager.DeckSortType.type)
        {
            sortList.Sort((a, b) =>
            {
                var mstUnit1 = DataManager.GetMstUnit(a.userUnitDto.unitId);
                var mstUnit2 = DataManager.GetMstUnit(b.userUnitDto.unitId);
                if (mstUnit1.type != mstUnit2.type)
                {
                    return mstUnit2.type - mstUnit1.type;
                }
                return a.userUnitDto.unitId - b.userUnitDto.unitId;
            });
        }
        else if (deckSortManager.deckSortType == DeckSortManager.DeckSortType.rarity)
        {
            sortList.Sort((a, b) =>
            {
                var mstUnit1 = DataManager.GetMstUnit(a.userUnitDto.unitId);
                var mstUnit2 = DataManager.GetMstUnit(b.userUnitDto.unitId);
                if (mstUnit1.rare != mstUnit2.rare)
                {
                    return mstUnit2.rare - mstUnit1.rare;
                }
                return a.userUnitDto.unitId - b.userUnitDto.unitId;
            });
        }
        else if (deckSortManager.deckSortType == DeckSortManager.DeckSortType.level)
        {
            sortList.Sort((a, b) =>
            {
                if (a.userUnitDto.level != b.userUnitDto.level)
                {
                    return b.userUnitDto.level - a.userUnitDto.level;
                }
                return a.userUnitDto.unitId - b.userUnitDto.unitId;
            });
        }
        else if (deckSortManager.deckSortType == DeckSortManager.DeckSortType.insertDateTime)
        {
            // Newer InsertDatetime comes first; equal times fall back to ascending unitId.
            sortList.Sort((a, b) =>
            {
                var dt1 = a.userUnitDto.InsertDatetime;
                var dt2 = b.userUnitDto.InsertDatetime;
                if (dt1 != dt2)
                {
                    if (dt1 > dt2)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                return a.userUnitDto.unitId - b.userUnitDto.unitId;
            });
        }

        // Sibling index is what the layout uses for display order, so the sorted list must be
        // written back here.
        for (int i2 = 0; i2 < sortList.Count; i2++)
        {
            sortList[i2].transform.SetSiblingIndex(i2);
        }

        // Continues from the number of nodes shown and hides the pooled nodes past it.
        for (; i < unitListNodeList.Count; i++)
        {
            unitListNodeList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the given nodes one per frame.
    /// </summary>
    private IEnumerator UnitListNodeUpdateIE(List<UnitListNode> sortList)
    {
        for (int i = 0; i < sortList.Count; i++)
        {
            sortList[i].gameObject.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// Accepted only in drag mode and never from an empty slot, meaning one whose dto equals a new
    /// UserUnitDto. The start slot is shown empty while dragNode takes the unit at the same
    /// position and receives the pointer event.
    /// </summary>
    public void DragStartCall(DropUnitNode dropNode, PointerEventData pointerEventData)
    {
        if (!dragActive)
        {
            return;
        }

        if (dropNode.userUnitDto.Equal(new UserUnitDto()))
        {
            return;
        }

        startDropNode = dropNode;

        startDropNode.SetInfoEmpty(this);

        dragNode.SetInfo(this, dropNode);
        dragNode.transform.position = startDropNode.transform.position;
        dragNode.gameObject.SetActive(true);
        dragNode.OnBeginDrag(pointerEventData);
    }


    /// <summary>
    /// Builds a candidate page list from the drag's start and target nodes, validates it, then
    /// commits it. If validation fails, EndDragCall puts the dragged unit back.
    /// </summary>
    public void DropCall(DropUnitNode dropNode)
    {
        if (!startDropNode)
        {
            return;
        }

        // True only when both nodes are deck slots; such a move keeps selection mode on
        // afterwards.
        bool inDeckTrade = startDropNode.inDeck && dropNode.inDeck;
        bool targetEmpty = dropNode.userUnitDto.Equal(new UserUnitDto());
        var calcList = new List<int>(deckList[nowDeckPage]);
        Action fieldChangeAction = null;
        // From outside the deck with room left: the start node's id is appended to the end of the
        // page, or the drag is undone if the page already holds it.
        if (!startDropNode.inDeck && calcList.Count < DeckManager.deckSetMax)
        {
            // デッキに上限数度入っていない場合の挙動
            // デッキ外から矢印中へのドラッグのみ挿入表示(スクロール上の表示に挿入＆追加)
            // このドラッグ操作をした際に今移っているデッキ最後尾に挿入される仕様にしているので
            // デッキ最後尾に入れたいという場合に変な挿入位置にしないために挿入してからUpdate処理
            if (!calcList.Contains(startDropNode.userUnitDto.id))
            {
                calcList.Add(startDropNode.userUnitDto.id);
                // 枠間発生上の場合のみ、ドラッグの処理を実行
                fieldChangeAction = () =>
                {
                    startDropNode.userUnitDto = new UserUnitDto();
                };
            }
            else
            {
                EndDragCall(dropNode);
                // 枠間に挿入の場合は強制抜け
                return;
            }
        }
        else
        {
            // From a deck slot to a non-deck node: the dragged unit's position now takes the
            // target node's id.
            if (startDropNode.inDeck && !dropNode.inDeck)
            {
                // デッキ上からスクロール上へのドラッグ
                // このドラッグ操作をした際に今移っているデッキ内でドラッグしたユニットを外した扱いにする
                int index = calcList.IndexOf(startDropNode.userUnitDto.id);
                calcList[index] = dropNode.userUnitDto.id;
            }
            else if (startDropNode.inDeck || dropNode.inDeck)
            {
                // Swapping two filled deck slots exchanges their ids, so the page length cannot
                // change. Dropping onto an empty deck slot leaves the list as it is.
                if (inDeckTrade)
                {
                    // 場所交換の場合は、入れ替え処理なので交換を行う
                    // これによって上限を超える事もないので、そのままチェンジ処理を行う
                    if (!targetEmpty)
                    {
                        int index1 = calcList.IndexOf(dropNode.userUnitDto.id);
                        int index2 = calcList.IndexOf(startDropNode.userUnitDto.id);
                        calcList[index1] = startDropNode.userUnitDto.id;
                        calcList[index2] = dropNode.userUnitDto.id;
                        // ドラッグの処理を実行
                        fieldChangeAction = () =>
                        {
                            startDropNode.SetInfo(this, dropNode.userUnitDto);
                            dropNode.SetInfo(this, dragNode.userUnitDto);
                        };
                    }
                }
                else
                {
                    // デッキ上の枠間へのドラッグや矢印中からデッキ上の枠間へのドラッグ
                    // このドラッグ操作をした際に今移っているデッキ内のその枠の値を変更する
                    int index = calcList.IndexOf(dropNode.userUnitDto.id);
                    // One side is a deck slot: the target's id is replaced by the start node's id
                    // in place.
                    calcList[index] = startDropNode.userUnitDto.id;
                }
            }
        }

        // 編成処理が問題ないかのチェック
        if (deckErrorDialog.SetInfo(calcList, false) > 0)
        {
            EndDragCall(dropNode);
            return;
        }

        // データ書き換え
        // フィールド更新するタイプの処理の場合はここで実行
        if (fieldChangeAction != null)
        {
            // Node changes that belong to a case run only after validation passes.
            fieldChangeAction();
        }

        // 実際のデック状態を書き換えてデッキノードの表示を上記処理をした感じに更新
        deckList[nowDeckPage] = new List<int>(calcList);

        DeckNodeUpdate(nowDeckPage, deckList);
        deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);

        startDropNode = null;
        dragNode.gameObject.SetActive(false);

        // After an in-deck swap, selection stays active with the same filter. Any other drop
        // leaves selection and rebuilds the unit list, since a different set of units is now used.
        if (inDeckTrade)
        {
            ChengeDragMode(true, selectionContentType);
        }
        else
        {
            ChengeDragMode(false, selectionContentType);
            UnitListNodeUpdate();
        }
    }

    /// <summary>
    /// Removes the first occurrence on the displayed page; later slots shift left, so removing the
    /// leader promotes slot 1. Does nothing if the id is absent.
    /// </summary>
    public void RemoveDeckUnit(UserUnitDto dto)
    {
        var copy = new List<int>(deckList[nowDeckPage]);
        for (int i = 0; i < copy.Count; i++)
        {
            if (copy[i] == dto.id)
            {
                copy.RemoveAt(i);
                deckList[nowDeckPage] = new List<int>(copy);
                DeckNodeUpdate(nowDeckPage, deckList);
                deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
                UnitListNodeUpdate();
                RefreshDeckBackNode();
                break;
            }
        }
    }

    /// <summary>
    /// Appends to the end of the page when there is room and validation passes. On a full page it
    /// opens selection with this unit (type 0) so a slot can be chosen for it instead.
    /// </summary>
    public void InsertDeckUnit(UnitNodeBase dtoNodeBase)
    {
        var copy = new List<int>(deckList[nowDeckPage]);
        if (copy.Count < DeckManager.deckSetMax)
        {
            copy.Add(dtoNodeBase.userUnitDto.id);

            // 編成処理が問題ないかのチェック
            if (deckErrorDialog.SetInfo(copy, false) > 0)
            {
                return;
            }

            deckList[nowDeckPage] = new List<int>(copy);
            DeckNodeUpdate(nowDeckPage, deckList);
            deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
            UnitListNodeUpdate();
            RefreshDeckBackNode();
        }
        else
        {
            SelectDeckUnit(dtoNodeBase.userUnitDto.id, 0);
        }
    }

    /// <summary>
    /// Returns true for a full page, because InsertDeckUnit then switches to selection rather than
    /// appending.
    /// </summary>
    public bool InsertCheck(UserUnitDto dto)
    {
        var copy = new List<int>(deckList[nowDeckPage]);
        if (copy.Count < DeckManager.deckSetMax)
        {
            copy.Add(dto.id);
            // 編成処理が問題ないかのチェック
            return DeckErrorDialog.CheckDeck(copy, false) == 0;
        }
        return true;
    }

    /// <summary>
    /// Swaps the unit with slot 0 after the two nodes animate past each other; for example, [3,8,5]
    /// with unit 5 becomes [5,8,3]. Does nothing if the unit is already the leader or not on the
    /// page.
    /// </summary>
    public void SetLeaderDeckUnit(UnitNodeBase unitNodeBase)
    {
        var copy = new List<int>(deckList[nowDeckPage]);
        for (int i = 0; i < copy.Count; i++)
        {
            if (copy[i] == unitNodeBase.userUnitDto.id)
            {
                if (i == 0)
                {
                    return;
                }
                RefreshDeckBackNode();
                List<Vector3> fromPosi = new List<Vector3>();
                List<Vector3> toPosi = new List<Vector3>();
                List<UnitNodeBase> dto = new List<UnitNodeBase>();
                var leaderNode = deckNodeList[nowDeckPage][0];
                var chengeNode = deckNodeList[nowDeckPage][i];
                fromPosi.Add(chengeNode.transform.position);
                toPosi.Add(leaderNode.transform.position);
                dto.Add(chengeNode);
                fromPosi.Add(leaderNode.transform.position);
                toPosi.Add(chengeNode.transform.position);
                dto.Add(leaderNode);
                StartCoroutine(NodeAnimation(fromPosi, toPosi, dto, () =>
                {
                    var workDto = copy[0];
                    copy[0] = unitNodeBase.userUnitDto.id;
                    copy[i] = workDto;
                    deckList[nowDeckPage] = new List<int>(copy);
                    DeckNodeUpdate(nowDeckPage, deckList);
                }));
                // 全データから一致するものを探して入れ込んで終了
                break;
            }
        }
    }

    /// <summary>
    /// In drag mode, a clicked deck unit is exchanged with the chosen unit: the deck slot gets
    /// chengeDropNode's unit, and chengeDropNode gets the replaced one. Outside drag mode, the
    /// click shows the back node over the clicked node.
    /// </summary>
    public void SelectUnitNode(UnitNodeBase unitNodeBase)
    {
        if (dragActive)
        {
            var copy = new List<int>(deckList[nowDeckPage]);
            var findId = unitNodeBase.userUnitDto.id;

            if (!copy.Contains(findId))
            {
                return;
            }

            var findIndex = copy.IndexOf(findId);

            var beforeId = copy[findIndex];
            copy[findIndex] = chengeDropNode.userUnitDto.id;

            // 編成処理が問題ないかのチェック
            if (deckErrorDialog.SetInfo(copy, false) > 0)
            {
                return;
            }

            List<Vector3> fromPosi = new List<Vector3>();
            List<Vector3> toPosi = new List<Vector3>();
            List<UnitNodeBase> dto = new List<UnitNodeBase>();
            fromPosi.Add(chengeDropNode.transform.position);
            toPosi.Add(unitNodeBase.transform.position);
            dto.Add(chengeDropNode);
            fromPosi.Add(unitNodeBase.transform.position);
            toPosi.Add(chengeDropNode.transform.position);
            dto.Add(unitNodeBase);
            StartCoroutine(NodeAnimation(fromPosi, toPosi, dto, () =>
            {
                // Selection stays active afterwards, now holding the replaced unit, which is
                // looked up in DataManager.UserUnit.
                chengeDropNode.SetInfo(this, DataManager.GetUserUnitDto(DataManager.UserUnit, beforeId));
                deckList[nowDeckPage] = new List<int>(copy);
                DeckNodeUpdate(nowDeckPage, deckList);
                deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
                startDropNode = null;
                dragNode.gameObject.SetActive(false);
                UnitListNodeUpdate();
            }));
        }
        else
        {
            SetDeckBackNode(unitNodeBase, 0);
        }
    }

    // 上で指定した全部が同時に動く、fromとtoの順番を合わせる
    private IEnumerator NodeAnimation(List<Vector3> fromPosi, List<Vector3> toPosi, List<UnitNodeBase> dto, Action finish)
    {
        float timeMax = 0.2f;
        animationingFilter.SetActive(true);
        for (int i = 0; i < dto.Count; i++)
        {
            dragAnimationNodes[i].SetInfo(this, dto[i].userUnitDto);
            dragAnimationNodes[i].gameObject.SetActive(true);
            dto[i].RootChenge(false);
        }
        float time = 0;
        while (time < timeMax)
        {
            time += Time.unscaledDeltaTime;
            for (int i = 0; i < dto.Count; i++)
            {
                dragAnimationNodes[i].transform.position = Vector3.Lerp(fromPosi[i], toPosi[i], time / timeMax);
            }
            yield return null;
        }
        for (int i = 0; i < dto.Count; i++)
        {
            dragAnimationNodes[i].gameObject.SetActive(false);
            dto[i].RootChenge(true);
        }
        animationingFilter.SetActive(false);
        if (finish != null)
        {
            finish();
        }
    }

    // これはスリープなどののメニュー戻り強制
    public void ForceDragModeFinish()
    {
        startDropNode = null;
        dragNode.gameObject.SetActive(false);
        ChengeDragMode(false);
    }

    /// <summary>
    /// Writes the dragged unit back into the slot the drag started from, then leaves selection.
    /// Does nothing when no drag is running.
    /// </summary>
    public void EndDragCall(DropUnitNode dropNode)
    {
        if (startDropNode)
        {
            // 何かした結果ドラッグを抜ける時用の処理
            startDropNode.SetInfo(this, dragNode.userUnitDto);
            startDropNode = null;
            dragNode.gameObject.SetActive(false);
            ChengeDragMode(false);
        }
    }

    /// <summary>
    /// Refreshes only the nodes on every page, and in the list, that show this unit, without
    /// rebuilding anything. The back node is updated after the layout pass.
    /// </summary>
    public void UnitReload(UserUnitDto userUnitDto)
    {
        userUnitList = DataManager.UserUnit;
        for (int i = 0; i < deckPageMax; i++)
        {
            for (int i2 = 0; i2 < deckNodeList[i].Count; i2++)
            {
                if (deckNodeList[i][i2] != null &&
                    deckNodeList[i][i2].IsSetUnit() && deckNodeList[i][i2].userUnitDto.id == userUnitDto.id)
                {
                    deckNodeList[i][i2].SetInfo(this, userUnitDto);
                }
            }
        }
        for (int i = 0; i < unitListNodeList.Count; i++)
        {
            if (unitListNodeList[i] != null &&
                unitListNodeList[i].IsSetUnit() && unitListNodeList[i].userUnitDto.id == userUnitDto.id)
            {
                unitListNodeList[i].SetInfo(this, userUnitDto);
            }
        }
        deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
        ScrollDailogReActive(() =>
        {
            deckBackNode.SetInfo(this, userUnitDto);
        });
    }

    /// <summary>
    /// Rebuilds every page and the unit list. With selectBackUnit, the back node reopens over the
    /// unit's list node (parent index 1) if that node is visible; otherwise the back node is
    /// hidden.
    /// </summary>
    public void AllReload(UserUnitDto userUnitDto, bool selectBackUnit)
    {
        userUnitList = DataManager.UserUnit;
        for (int deckPageIndex = 0; deckPageIndex < deckPageMax; deckPageIndex++)
        {
            DeckNodeUpdate(deckPageIndex, deckList);
        }
        UnitListNodeUpdate();
        deckKomaCounter.UpdateKomaTypeLayout(deckList[nowDeckPage]);
        ScrollDailogReActive(() =>
        {
            if (selectBackUnit)
            {
                bool find = false;
                for (int i = 0; i < unitListNodeList.Count; i++)
                {
                    if (unitListNodeList[i].gameObject.activeSelf &&
                        unitListNodeList[i].userUnitDto.id == userUnitDto.id)
                    {
                        SetDeckBackNode(unitListNodeList[i], 1);
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    RefreshDeckBackNode();
                }
            }
            else
            {
                RefreshDeckBackNode();
            }
        });
    }

    /// <summary>
    /// Unknown ids fall back to the first unit, as in GetUserUnitDto.
    /// </summary>
    public void OpenUnitInfoDialog(int id)
    {
        statusDialog.SetInfo(GetUserUnitDto(id));
        statusDialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Lifts the back node one level up, then, after the layout pass, places it under
    /// deckBackNodeParent[parentIndex] at the clicked node's position with local z 0. With index 0,
    /// a unit in slot 0 or 6 hides the left page arrow and one in slot 5 or 11 hides the right one.
    /// In those cases the PageObjeUpdate call is skipped.
    /// </summary>
    public void SetDeckBackNode(UnitNodeBase unitNodeBase, int parentIndex)
    {
        deckBackNode.transform.SetParent(deckBackNode.transform.parent.parent);
        ScrollDailogReActive(() =>
        {
            deckBackNode.transform.SetParent(deckBackNodeParent[parentIndex]);
            deckBackNode.gameObject.SetActive(true);
            deckBackNode.SetDeckUsed(this, unitNodeBase.userUnitDto);
            deckBackNode.SetInfo(this, unitNodeBase.userUnitDto);
            deckBackNode.SetIndex(parentIndex);
            deckBackNode.transform.position = unitNodeBase.transform.position;
            deckBackNode.transform.SetLocalPositionZ(0);
            bool notPageObjeUpdate = false;
            if (parentIndex == 0)
            {
                for (int i = 0; i < deckList[nowDeckPage].Count; i++)
                {
                    if (deckList[nowDeckPage][i] == unitNodeBase.userUnitDto.id)
                    {
                        if (i == 0 || i == 6)
                        {
                            notPageObjeUpdate = true;
                            if (recordScrollManager.leftPageMoveObje.activeSelf)
                            {
                                recordScrollManager.leftPageMoveObje.SetActive(false);
                            }
                        }
                        else if (i == 5 || i == 11)
                        {
                            notPageObjeUpdate = true;
                            if (recordScrollManager.rightPageMoveObje.activeSelf)
                            {
                                recordScrollManager.rightPageMoveObje.SetActive(false);
                            }
                        }
                        break;
                    }
                }
            }
            if (!notPageObjeUpdate)
            {
                recordScrollManager.PageObjeUpdate();
            }
        });
    }

    /// <summary>
    /// Hides the back node, resets its local position, and lets PageObjeUpdate set the page arrows
    /// again.
    /// </summary>
    public void RefreshDeckBackNode()
    {
        deckBackNode.transform.localPosition = Vector3.zero;
        deckBackNode.gameObject.SetActive(false);
        recordScrollManager.PageObjeUpdate();
    }

    /// <summary>
    /// Checks every page, the displayed one included.
    /// </summary>
    public bool IsInDeck(UserUnitDto userUnitDto)
    {
        for(int i = 0; i < deckList.Count; i++)
        {
            for (int i2 = 0; i2 < deckList[i].Count; i2++)
            {
                if (deckList[i][i2] == userUnitDto.id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the zero-based index of the first other page holding the unit, or -1 if none does.
    /// For example, a unit on pages 1 and 3 viewed from page 1 gives 3.
    /// </summary>
    public int IsInDeckNumber(UserUnitDto userUnitDto)
    {
        for (int i = 0; i < deckList.Count; i++)
        {
            if (i == nowDeckPage)
            {
                continue;
            }
            for (int i2 = 0; i2 < deckList[i].Count; i2++)
            {
                if (deckList[i][i2] == userUnitDto.id)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
