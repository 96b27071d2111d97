/*
 * Builds one puzzle level on a Unity UI grid and runs its play. InitMapXmlData reads a layered XML
 * map of base64, zlib-compressed tile ids, spawns a prefab for each cell into ObjGrid and loads
 * the fence grid. Pointer events let the player drag a bunny cell by cell over its food, mushrooms
 * and holes, with one path object for each straight run; releasing on a hole hands the route to
 * the Bunny component. SelectPathInit and StartSelectPath run a backtracking solver with a
 * tunnel-aware A* on a snapshot of the board and store the segments that ShowHintPath and
 * BunnyMoveByHint use. CheckIsWin grades the board after a move.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

/// <summary>
/// Third index of ObjGrid, giving each cell one GameObject slot per layer. GetGridObj and
/// GetObjFromPos search from BUNNY down to EMPTY, so a bunny hides the cell object under it and
/// neither of them ever returns a fence. Fences are reached through GetObjReverse.
/// </summary>
enum GRIDLAYER_INDEX
{
    EMPTY,
    GRIDOBJ,
    BUNNY,
    FENCE
}

public class GamePanel : MonoBehaviour
{
    /// <summary>
    /// Tag strings compared with a selected object's tag in OnPointerDown and OnPointerEnter.
    /// GRID_OBJ_TAG_EATING marks the cells a drag may enter, and GRID_OBJ_TAG_BUNNY marks the
    /// bunnies that can be dragged.
    /// </summary>
    public static string GRID_OBJ_TAG_BUNNY = "Bunny";
    public static string GRID_OBJ_TAG_EATING = "Eating";

    /// <summary>
    /// Board background sprites, two per package. InitMapXmlData picks Grid[package * 2] for a
    /// 5-wide map and Grid[package * 2 + 1] for any other width, so package 1 uses entries 2 and 3.
    /// </summary>
    public List<Sprite> Grid;

    /// <summary>
    /// 预制体相关: 可点击
    /// </summary>
    public List<GameObject> MapPrefebs;
    /// <summary>
    /// 预制体相关: 因为会改变颜色所以需要初始化后放在动态map中存储并维护  Item2 显示
    /// </summary>
    public List<GameObject> HolePrefebs;
    /// <summary>
    /// grid数组
    /// </summary>
    GameObject[,,] ObjGrid;

    // 动态生成地图后需要存储格子数组以便寻找路径
    int[,] Fences;
    /// <summary>
    /// Fence grid the solver checks through CheckAllPass. SelectPathInit fills it from the solution
    /// helper's fences layer when a helper map exists; otherwise it becomes the same array as
    /// Fences, which is the grid the drag code uses.
    /// </summary>
    int[,] SolutionFences;
    /// <summary>
    /// Optional second map named by levelXmlData.solutionHelper, and null when the level has none.
    /// Its food layer replaces mushroom cells in InitFoodArray, and its fences layer becomes
    /// SolutionFences.
    /// </summary>
    MapXmlData solution_helper_data_;

    /// <summary>
    /// 动态生成地图相关
    /// </summary>
    private MapXmlData map_xml_data_ = new MapXmlData();
    /// <summary>
    /// Path-segment prefab loaded in InitMapObj. AddFirstSelObj and OnPathChangeDir instantiate one
    /// copy under PathTrans for every straight run of a drawn route.
    /// </summary>
    GameObject Path;
    /// <summary>
    /// 提供暂停功能
    /// </summary>
    public bool IsStop = false;

    /// <summary>
    /// 当前关卡xml相关数据
    /// </summary>
    private LevelXmlData level_xml_data_;
    /// <summary>
    /// Zero-based package index. InitMapXmlData turns it into the one-based pack folder, and OnWin
    /// and OnFailed key saved stars and progress on it together with level_no_.
    /// </summary>
    private int package_;
    private int level_no_;


    /// <summary>
    /// 格子中生成的对象相关数据
    /// </summary>
    Transform Grid_trans;
    /// <summary>
    /// Parent transform for the path segments, found under the grid image in InitMapObj.
    /// </summary>
    Transform PathTrans;

    /// <summary>
    /// Cell size in local units. InitMapObj sets it by dividing the board's pixel size by the map's
    /// width and height.
    /// </summary>
    private float cell_width;
    private float cell_height;
    /// <summary>
    /// Local centre of cell (0,0). CreateGridObj places cell (row,col) at start_x + col *
    /// cell_width and start_y - row * cell_height, so row 0 is the top row and rows grow downward.
    /// </summary>
    float start_x;
    float start_y;
    /// <summary>
    /// Count of fence-tagged prefabs created by CreateMapPrefebs; this code only ever increases it.
    /// </summary>
    public int FenceCount = 0;

    // hole list
    private List<GameObject> HoleList = new List<GameObject>();

    // 提示相关
    bool hasHelper = false;
    /// <summary>
    /// The drag in progress. CurSelObjList[0] is the chosen bunny and each later entry is the next
    /// cell on its route. CurPathObjList holds one SelPath object per straight run, so a turn adds
    /// a path object while every cell adds a selection.
    /// </summary>
    private List<GameObject> CurPathObjList = new List<GameObject>();
    private List<GameObject> CurSelObjList = new List<GameObject>();

    /// <summary>
    /// Type of the bunny being dragged. BUNNY_TYPE_INVALID means no bunny is chosen, and
    /// OnPointerEnter then has nothing to extend.
    /// </summary>
    BUNNY_TYPE CurBunnyType = BUNNY_TYPE.BUNNY_TYPE_INVALID;

    /// <summary>
    /// When true, FindPathCheck may call BunnyTryMove after a nested SelectPath fails.
    /// SelectPathInit clears it, and only the last pass of StartSelectPath sets it.
    /// </summary>
    bool FindingAndBunnyMoving = false;
    /// <summary>
    /// Blocks drawing and Recover while a bunny walks. SelectPathInit also sets it while the solver
    /// snapshot is in use. ResetSelObj, ShowHintPath, BunnyMoveByHint and its coroutine clear it
    /// again.
    /// </summary>
    public bool IsMoving = false;
    public bool IsSpeedUp = false;
    /// <summary>
    /// Bunny taken from the head of the route when BunnyStartMove runs; OnPointerDown asks it to
    /// speed up.
    /// </summary>
    GameObject BunnyObj;

    // Select Path
    GRID_TYPE[,] SelPathFoodArray;
    /// <summary>
    /// Solver bunny positions, null once a bunny has been routed or when no bunny of that type
    /// exists. SelectPathInit indexes it by (int)BUNNY_TYPE, but SelectPath and BunnyTryMove index
    /// it by the matching GRID_TYPE, so those enum values are taken to line up for the four bunny
    /// kinds.
    /// </summary>
    SelectBtnPos[] SelPathBunnyPos = new SelectBtnPos[4];
    /// <summary>
    /// Copy of each bunny's Eated flag under the same index. When it is true, the A* step checks
    /// refuse EMPTY cells for that bunny.
    /// </summary>
    bool[] SelPathBunnyEated = new bool[4];
    /// <summary>
    /// Maps each paired tunnel hole to its partner in both directions, comparing positions by value
    /// through SelectBtnPosComparer. SelectPathInit builds it once, and it is kept for the life of
    /// the panel.
    /// </summary>
    Dictionary<SelectBtnPos, SelectBtnPos> TunnelPos;
    /// <summary>
    /// Food count per bunny kind, sorted largest first; SelectPath tries the bunnies in this order.
    /// </summary>
    Dictionary<GRID_TYPE, int> FoodCountDic = new Dictionary<GRID_TYPE, int>();

    /// <summary>
    /// Solution found by the last search. Segments are appended as the recursion unwinds, so the
    /// bunny solved last is stored first; BunnyMoveByHintsCoroutine therefore reads the list from
    /// its end.
    /// </summary>
    List<PathSegment> rightPathList = new List<PathSegment>();

    // 提示相关的
    List<GameObject> HintsPathObjList = new List<GameObject>();
    /// <summary>
    /// Selections and path objects for the hint display. They are kept apart from the player's drag
    /// lists so a hint can be cleared without touching the drag.
    /// </summary>
    List<GameObject> HintsSelObjList = new List<GameObject>();

    void Start()
    {
        // The coroutine below yields null before calling GameControler, which puts the
        // interstitial load off by one frame.
        StartCoroutine(EnumLoadInterstitial());
    }
    private IEnumerator EnumLoadInterstitial()
    {
        yield return null;
        GameControler.Instance.LoadInterstitial();
    }

    void Update()
    {
    }

    void OnDisable()
    {
        // Every solver step checks IsStop first, so disabling the panel makes a running search
        // unwind with false.
        IsStop = true;
    }
    /// <summary>
    /// Gets the package.
    /// </summary>
    /// <value>The package.</value>
    public int Package
    {
        get
        {
            return package_;
        }
    }
    /// <summary>
    /// Gets the level no.
    /// </summary>
    /// <value>The level no.</value>
    public int LevelNo
    {
        get
        {
            return level_no_;
        }
    }

    /// <summary>
    /// Reads the map XML data.
    /// </summary>
    private void ReadMapData(TextAsset text_asset, ref MapXmlData map_data)
    {
        // Expects a root map element with width, height and tile-size attributes and one layer
        // element per tile layer. Missing attributes fall back to the defaults given to
        // GetAttributeAs.
        var doc = XDocument.Parse(text_asset.text);
        var map_node = doc.Element("map");
        map_data.orientation = map_node.GetAttributeAs<string>("orientation", "");
        map_data.width = map_node.GetAttributeAs<int>("width", 0);
        map_data.height = map_node.GetAttributeAs<int>("height", 0);
        map_data.tilewidth = map_node.GetAttributeAs<int>("tilewidth", 0);
        map_data.tileheight = map_node.GetAttributeAs<int>("tileheight", 0);
        var node_list = map_node.Elements("layer");
        foreach (var node in node_list)
        {
            MapLayerXmlData layer = new MapLayerXmlData();
            layer.name = node.GetAttributeAs<string>("name", "");
            layer.width = node.GetAttributeAs<int>("width", 0);
            layer.height = node.GetAttributeAs<int>("height", 0);

            var data = node.Element("data");
            var encoding = data.GetAttributeAs<string>("encoding", "");
            var compression = data.GetAttributeAs<string>("compression", "");
            // Each layer's text is base64-decoded, zlib-inflated and read as uint tile ids, one
            // per cell in row-major order; a width-5 layer of 7 rows gives 35 ids.
            layer.data = data.Value.Base64ToBytes().ZlibInflate().ToUInts().ToList();
            string log = "";
            int log_i = 0;
            // Logs the layer one row per line: after every layer.width ids, the collected text is
            // written and reset.
            foreach(var item in layer.data) 
            {
                log_i ++;
                log += item.ToString();
                log += ",";
                if(log_i % layer.width == 0) 
                {   
                    Debug.Log(log);
                    log = "";
                }
            }
            map_data.layer.Add(layer);
        }
    }

    /// <summary>
    /// Inits the map xml data.
    /// </summary>
    /// <param name="levelXmlData">Level xml data.</param>
    public void InitMapXmlData(LevelXmlData levelXmlData, int package, int level_no)
    {
        // Must be the first call on a new panel. It fills map_xml_data_, allocates ObjGrid and
        // spawns every cell, and the drag and solver code all read those.
        level_xml_data_ = levelXmlData;
        package_ = package;
        level_no_ = level_no;
        // read from file
        string level_path = "Packs/pack" + (package + 1) + "/" + levelXmlData.fileName;
        TextAsset text_asset = Resources.Load<TextAsset>(level_path);
        ReadMapData(text_asset, ref map_xml_data_);
        Debug.LogWarning(levelXmlData.fileName);
        // A helper map is read only when solutionHelper is a non-empty name, and it is looked for
        // in the same pack folder.
        if(levelXmlData.solutionHelper != null && levelXmlData.solutionHelper != String.Empty)
        {
            solution_helper_data_ = new MapXmlData();
            string help_map_path = "Packs/pack" + (package + 1) + "/" + levelXmlData.solutionHelper;
            TextAsset help_map_asset = Resources.Load<TextAsset>(help_map_path);
            Debug.LogWarning(levelXmlData.solutionHelper);
            ReadMapData(help_map_asset, ref solution_helper_data_);
        }

        // One slot per cell and layer, indexed as [row, col, GRIDLAYER_INDEX].
        ObjGrid = new GameObject[map_xml_data_.height, map_xml_data_.width, 4];

        // Width 5 selects the first background of the package's pair. InitMapObj makes the same
        // width test to pick the board's pixel size.
        if (map_xml_data_.width == 5)
        {
            transform.Find("Root/GridImage").GetComponent<Image>().sprite = Grid[package * 2];
        }
        else
        {
            transform.Find("Root/GridImage").GetComponent<Image>().sprite = Grid[package * 2 + 1];
        }

        // InitMapObj needs ObjGrid allocated and map_xml_data_ filled, both done above.
        InitMapObj();

        // Fences is the board the player's drag is checked against in OnPointerEnter.
        InitFencesData(ref Fences, map_xml_data_);
    }

    private void InitFencesData(ref int[,] fencesArray, MapXmlData mapData)
    {
        // Allocates a fresh height-by-width grid, so a map without a fences layer yields all zeros
        // and CheckPass then lets every move through. Tile id i of the fences layer lands at row i
        // / width, column i % width; for example, id 7 on a width-5 map goes to (1,2).
        fencesArray = new int[mapData.height, mapData.width];
        foreach (MapLayerXmlData item in mapData.layer)
        {
            if (item.name == "fences")
            {
                int i = 0;
                foreach (uint j in item.data)
                {
                    int row = i / mapData.width;
                    int col = i % mapData.width;
                    fencesArray[row, col] = (int)j;
                    i++;
                }
                break;
            }
        }
    }

    private bool CheckAllPass(SelectBtnPos from, SelectBtnPos to)
    {
        // Always checks against SolutionFences, so it may run only after SelectPathInit has set
        // that grid.
        if (CheckPass(SolutionFences, from, to))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool CheckPass(int[,] fencesArray, SelectBtnPos from, SelectBtnPos to)
    {
        // A vertical step is blocked when the upper of the two cells holds 23, 24, 28, 29 or 30. A
        // horizontal step is blocked when the right-hand cell of the pair holds 25, 26, 28, 29 or
        // 30. The same cell is tested whichever way the bunny moves, so blocking works both ways.
        // A step to the same cell returns true, and a step that changes both row and column
        // returns false.
        if (from.Col == to.Col)
        {
            // Moving up: the destination is the upper cell, so its value is tested.
            if (from.Row > to.Row)
            {
                if (fencesArray[to.Row, to.Col] == 24 || fencesArray[to.Row, to.Col] == 23 || fencesArray[to.Row, to.Col] == 30 ||
                fencesArray[to.Row, to.Col] == 29 || fencesArray[to.Row, to.Col] == 28)
                {
                    return false;
                }
                return true;
            }
            else if (from.Row < to.Row)
            {
                if (fencesArray[from.Row, from.Col] == 24 || fencesArray[from.Row, from.Col] == 23 || fencesArray[from.Row, from.Col] == 30 ||
                fencesArray[from.Row, from.Col] == 29 || fencesArray[from.Row, from.Col] == 28)
                {
                    return false;
                }
                return true;
            }
            return true;
        }
        else if (from.Row == to.Row)
        {
            // Moving left: the source is the right-hand cell.
            if (from.Col > to.Col)
            {
                if (fencesArray[from.Row, from.Col] == 26 || fencesArray[from.Row, from.Col] == 25 ||
                fencesArray[from.Row, from.Col] == 30 || fencesArray[from.Row, from.Col] == 29 || fencesArray[from.Row, from.Col] == 28)
                {
                    return false;
                }
                return true;
            }
            else if (from.Col < to.Col)
            {
                if (fencesArray[to.Row, to.Col] == 26 || fencesArray[to.Row, to.Col] == 25 ||
                fencesArray[to.Row, to.Col] == 30 || fencesArray[to.Row, to.Col] == 29 || fencesArray[to.Row, to.Col] == 28)
                {
                    return false;
                }
                return true;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 创建一个格子内的对象
    /// </summary>
    /// <param name="prefeb"></param>
    /// <param name="col"></param>
    /// <param name="row"></param>
    private void CreateGridObj(GameObject prefeb, int col, int row, float scale, GRIDLAYER_INDEX layerIndex)
    {
        // Each instance is parented under the grid image and placed using the layout values
        // InitMapObj computes, so this must run after those are set. Note that the parameters come
        // as col and then row.
        GameObject obj = GameObject.Instantiate(prefeb, Grid_trans);
        obj.transform.localPosition = new Vector3(start_x + col * cell_width, start_y - row * cell_height, 0.0f);
        obj.transform.localScale = new Vector3(scale, scale, 1.0f);

        SelectButton select_btn = obj.GetComponent<SelectButton>();
        // Clickable cells report pointer events to this panel and carry their grid position, which
        // the drag and solver code read back through GetComponent<SelectButton>().Pos.
        if (select_btn)
        {
            select_btn.EventReciver = this.gameObject;
            select_btn.Pos = new SelectBtnPos(row, col);
        }

        Eating eating = obj.GetComponent<Eating>();
        // Only holes with a valid HoldType, the paired tunnel holes, go into HoleList; plain holes
        // are left out.
        if (eating && EATING_TYPE.EATING_TYPE_HOLE == eating.Type)
        {
            if (HOLE_TYPE.HOLE_TYPE_INVALID != eating.HoldType)
            {
                HoleList.Add(obj);
            }
        }
        // A later object for the same cell and layer replaces the earlier reference in ObjGrid,
        // though both objects stay in the scene.
        ObjGrid[row, col, (int)layerIndex] = obj;
    }

    public int GetTopSiblingIndex(SelectBtnPos pos)
    {
        // Finds the nearest fence at or before this cell in row-major order and returns its
        // sibling index minus two, or -1 when there is none. RefreshBunniesSibling moves a bunny
        // to that index.
        GameObject topGroundObj = GetObjReverse(pos, (int)GRIDLAYER_INDEX.FENCE);
        if (topGroundObj != null)
        {
            return topGroundObj.transform.GetSiblingIndex() - 2;
        }
        return -1;
    }

    public List<GameObject> GetBunnyObj()
    {
        // Collects every bunny reference still in ObjGrid, row by row; an empty list means the
        // BUNNY layer is empty.
        List<GameObject> bunnyObjList = new List<GameObject>();
        var layerIndex = (int)GRIDLAYER_INDEX.BUNNY;
        for (int i = 0; i < map_xml_data_.height; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                GameObject inst = ObjGrid[i, j, layerIndex];
                if (inst != null)
                {
                    bunnyObjList.Add(inst);
                }
            }
        }
        return bunnyObjList;
    }

    public GameObject GetHoleObj()
    {
        // Returns the first hole of any kind, plain or tunnel, in row-major order, or null.
        var layerIndex = (int)GRIDLAYER_INDEX.GRIDOBJ;
        for (int i = 0; i < map_xml_data_.height; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                GameObject inst = ObjGrid[i, j, layerIndex];
                if (inst != null && inst.GetComponent<Eating>() != null &&
                    inst.GetComponent<Eating>().Type == EATING_TYPE.EATING_TYPE_HOLE)
                {
                    return inst;
                }
            }
        }
        return null;
    }

    public GameObject GetGridObj(int row, int col)
    {
        // Returns the topmost object among BUNNY, GRIDOBJ and EMPTY at a cell, skipping fences.
        // Row and column are not range-checked.
        for (int i = (int)GRIDLAYER_INDEX.BUNNY; i >= (int)GRIDLAYER_INDEX.EMPTY; i--)
        {
            if (ObjGrid[row, col, i] != null)
            {
                return ObjGrid[row, col, i];
            }
        }
        return null;
    }

    private GameObject GetObjReverse(SelectBtnPos pos, int layer)
    {
        // Scans cells backward in row-major order from pos to (0,0) on one layer and returns the
        // first hit. On a width-5 map, pos (1,2) starts at index 7 and tests 7, 6 and so on down
        // to 0.
        int total_index = pos.Row * map_xml_data_.width + pos.Col;
        while (total_index >= 0)
        {
            int row = total_index / map_xml_data_.width;
            int col = total_index % map_xml_data_.width;
            if (ObjGrid[row, col, layer] != null)
            {
                return ObjGrid[row, col, layer];
            }
            total_index--;
        }
        return null;
    }

    private void DestroyGirdObj(GameObject obj)
    {
        // Clears the first layer slot at obj's position that holds obj. The GameObject itself is
        // not destroyed, and obj must carry a SelectButton to supply its position.
        SelectBtnPos pos = obj.GetComponent<SelectButton>().Pos;
        for (int i = (int)GRIDLAYER_INDEX.EMPTY; i <= (int)GRIDLAYER_INDEX.FENCE; i++)
        {
            if (ObjGrid[pos.Row, pos.Col, i] == obj)
            {
                ObjGrid[pos.Row, pos.Col, i] = null;
                break;
            }
        }
    }

    /// <summary>
    /// 初始化empty list
    /// </summary>
    /// <returns></returns>
    private List<bool> InitEmptyList()
    {
        // One flag per cell in row-major order, true unless the holes or obstacles layer has a
        // non-zero id there. InitMapObj puts the Empty prefab under every cell marked true.
        List<bool> empty_list = new List<bool>();
        int sum = map_xml_data_.height * map_xml_data_.width;
        for (int i = 0; i < sum; ++i)
        {
            empty_list.Add(true);
        }
        foreach (MapLayerXmlData item in map_xml_data_.layer)
        {
            if (item.name == "holes" || item.name == "obstacles")
            {
                int i = 0;
                foreach (uint j in item.data)
                {
                    if (j != 0)
                    {
                        empty_list[i] = false;
                    }
                    i++;
                }
            }
        }

        return empty_list;
    }

    private void CreateMapPrefebs(List<uint> mapData, ref Dictionary<int, GameObject> dicHolePrefeb, float scale)
    {
        // Tile ids index MapPrefebs directly, so every id in the data needs a slot there,
        // including slot 0.
        int i = 0;
        foreach (uint j in mapData)
        {
            GameObject prefeb = MapPrefebs[(int)j];

            // hole
            if (j >= 34 &&  j <= 38)
            {
                if (dicHolePrefeb.ContainsKey((int)j))
                {
                    prefeb = dicHolePrefeb[(int)j];
                }
                else
                {
                    dicHolePrefeb.Add((int)j, HolePrefebs[dicHolePrefeb.Count]);
                    prefeb = dicHolePrefeb[(int)j];
                }
            }

            // i is the tile's row-major index, so on a width-6 map i = 13 is row 2, column 1.
            int row = i / map_xml_data_.width;
            int col = i % map_xml_data_.width;
            GRIDLAYER_INDEX layerIndex = GRIDLAYER_INDEX.GRIDOBJ;
            // The prefab tag picks the layer; a null prefab slot (a blank cell) has none.
            if (prefeb && prefeb.tag == "Fence")
            {
                layerIndex = GRIDLAYER_INDEX.FENCE;
                FenceCount += 1;
            }
            else if (prefeb && prefeb.tag == "Bunny")
            {
                layerIndex = GRIDLAYER_INDEX.BUNNY;
            }

            // A null slot for id 0 is just a blank cell. A null slot for any other id is logged as
            // an error, and nothing is created.
            if (prefeb)
            {
                CreateGridObj(prefeb, col, row, scale, layerIndex);
            }
            else if(j != 0)
            {
                Debug.LogError(j.ToString());
            }
            i++;
        }
    }

    private EATING_TYPE GetTypeFromSolutionHelper(int row, int col)
    {
        // Reads the helper map's food layer at the same cell, using the helper's own width for the
        // index, and returns the Eating type of that tile's prefab in MapPrefebs. Returns
        // EATING_TYPE_INVALID when there is no helper, the index falls outside the layer, or the
        // prefab has no Eating.
        if (solution_helper_data_ == null)
        {
            return EATING_TYPE.EATING_TYPE_INVALID;
        }
        int total_index = row * solution_helper_data_.width + col;
        foreach (MapLayerXmlData layer in solution_helper_data_.layer)
        {
            if (layer.name == "food")
            {
                if (total_index < 0 || total_index >= layer.data.Count)
                {
                    break;
                }
                int idx = (int)layer.data[total_index];
                GameObject food_prefeb = MapPrefebs[idx];

                if (food_prefeb.GetComponent<Eating>() == null)
                {
                    break;
                }
                return food_prefeb.GetComponent<Eating>().Type;
            }
        }
        return EATING_TYPE.EATING_TYPE_INVALID;
    }

    private int GetLayerIndex(string layerName)
    {
        // Position of the first layer with this name in map_xml_data_.layer, or -1.
        for (int i = 0; i < map_xml_data_.layer.Count; ++i)
        {
            if (map_xml_data_.layer[i].name == layerName)
            {
                return i;
            }
        }
        return -1;
    }

    // 动态生成地图
    private void InitMapObj()
    {
        float pixel_width = 0;
        float pixel_height = 0;

        // A 5-wide map is laid out on a 550 by 700 board, and any other width on a 616 by 720
        // board.
        if (map_xml_data_.width == 5)
        {
            pixel_width = 550;
            pixel_height = 700;
        }
        else
        {
            pixel_width = 616;
            pixel_height = 700 + 20;
        }

        Grid_trans = transform.Find("Root/GridImage");
        PathTrans = transform.Find("Root/GridImage/PathParent");
        cell_width = pixel_width / map_xml_data_.width;
        cell_height = pixel_height / map_xml_data_.height;

        // Prefabs are scaled by the smaller of cell_width / 110 and cell_height / 100 so they fit
        // both ways. A 7-by-8 map on the wide board has 88 by 90 cells, giving 0.8 and 0.9, so 0.8
        // is used.
        float scale_w = cell_width / 110;
        float scale_h = cell_height / 100;
        float scale = scale_w > scale_h ? scale_h : scale_w;

        // start_x and start_y are the centre of the top-left cell, half a cell in from the board's
        // corner. The wide board shifts them 2 to the right and 6 up.
        if (map_xml_data_.width == 5)
        {
            start_x = -pixel_width * 0.5f + cell_width * 0.5f;
            start_y = pixel_height * 0.5f - cell_height * 0.5f;
        }
        else
        {
            start_y = pixel_height * 0.5f - cell_height * 0.5f + 6f;
            start_x = -pixel_width * 0.5f + cell_width * 0.5f + 2f;
        }

        // An Empty prefab goes in the EMPTY layer of each cell that InitEmptyList marks true.
        var empty_prefeb = Resources.Load<GameObject>("Prefebs/Map/Empty");
        List<bool> isEmpty = InitEmptyList();
        Dictionary<int, GameObject> dicHolePrefeb = new Dictionary<int, GameObject>();
        int i = 0;
        foreach (bool item in isEmpty)
        {
            if (item)
            {
                int row = i / map_xml_data_.width;
                int col = i % map_xml_data_.width;
                CreateGridObj(empty_prefeb, col, row, scale, GRIDLAYER_INDEX.EMPTY);
            }
            i++;
        }

        // Every layer except fences is folded into one id list, with later layers overwriting
        // earlier ones; two layers with non-zero ids on one cell log an error. That list is
        // spawned in one pass and the fences layer afterwards, so a fence can share a cell with a
        // hole, bunny or food.
        List<uint> map_data = new List<uint>();
        foreach (MapLayerXmlData item in map_xml_data_.layer)
        {
            if (item.name == "fences")
            {
                continue;
            }

            for (int j = 0; j < item.data.Count; ++j)
            {
                if (map_data.Count <= j)
                {
                    map_data.Add(0);
                }
                if (item.data[j] != 0)
                {
                    if (map_data[j] != 0)
                    {
                        Debug.LogError("Invalid map data");
                    }
                    map_data[j] = item.data[j];
                }
            }
        }
        CreateMapPrefebs(map_data, ref dicHolePrefeb, scale);

        foreach (MapLayerXmlData item in map_xml_data_.layer)
        {
            if (item.name == "fences")
            {
                CreateMapPrefebs(item.data, ref dicHolePrefeb, scale);
                break;
            }
        }

        // 调整bunny的层级保证在最上端
        RefreshBunniesSibling();

        // drag path
        Path = Resources.Load<GameObject>("Prefebs/Path");

        // Select Bunny sound
        for (int y = 0; y < map_xml_data_.height; y++)
        {
            // Plays one exit sound per bunny. Random.Range(0, 3) picks column 0, 1 or 2 of that
            // bunny type's row in Bunny.BunnyExitSound.
            for (int x = 0; x < map_xml_data_.width; x++)
            {
                GameObject bunny_obj = ObjGrid[y, x, (int)GRIDLAYER_INDEX.BUNNY];
                if (bunny_obj != null)
                {
                    BUNNY_TYPE type = bunny_obj.GetComponent<Bunny>().Type;
                    SoundManager.PlaySFX(Bunny.BunnyExitSound[(int)type, UnityEngine.Random.Range(0, 3)], false, 0);
                }
            }
        }
        // Random.Range with int bounds excludes the upper bound, so the sprout clip number is 1, 2
        // or 3, written with two digits as 01 to 03.
        SoundManager.PlaySFX(string.Format("food_Generic_sprout_{0:D2}", UnityEngine.Random.Range(1, 4)), false, 0);

        // Tutorial helpers are added last, once the board exists.
        CreateHelper();
    }

    private void CreateHelper()
    {
        // Adds the tutorial component named by the level. For any other name, including none,
        // hasHelper stays false; the pointer, win and fail handlers send StopTutorial only when it
        // is true.
        switch (level_xml_data_.tutorialHelper)
        {
            case "PMDrawPathTutorialHelper":
                {
                    gameObject.AddComponent<PMDrawPathTutorialHelper>();
                }
                break;
            case "PMTeachTunnelsTutorialHelper":
                {
                    gameObject.AddComponent<PMTeachTunnelsTutorialHelper>();
                }
                break;
            case "PMInstaMoveTutorialHelper":
                {
                    gameObject.AddComponent<PMInstaMoveTutorialHelper>();
                }
                break;
            case "PMFoodTypesTutorialHelper":
                {
                    gameObject.AddComponent<PMFoodTypesTutorialHelper>();
                }
                break;
            case "PMExplainMushroomsTutorialHelper":
                {
                    gameObject.AddComponent<PMExplainMushroomsTutorialHelper>();
                }
                break;
            default:
                return;
        }
        hasHelper = true;
    }

    private void RefreshBunniesSibling()
    {
        // One SelectBtnPos is reused for every lookup. A bunny keeps its order when
        // GetTopSiblingIndex finds no fence at or before it.
        SelectBtnPos pos = new SelectBtnPos();
        for (int i = 0; i < map_xml_data_.height; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                GameObject inst = ObjGrid[i, j, (int)GRIDLAYER_INDEX.BUNNY];
                if (inst != null)
                {
                    pos.Row = i;
                    pos.Col = j;
                    int sibling_index = GetTopSiblingIndex(pos);
                    if (-1 != sibling_index)
                    {
                        inst.transform.SetSiblingIndex(sibling_index);
                    }
                }
            }
        }
    }

    #region IMoveHandler

    public void OnMove(AxisEventData eventData)
    {
    }

    #endregion

    #region Path

    void AddFirstSelObj(GameObject selObj, BUNNY_TYPE bunnyType, ref List<GameObject> pathObjList, ref List<GameObject> selObjList)
    {
        // Starts a route: records selObj as the first selection and puts a hidden half-scale path
        // object on it, set up with its grid position, the cell size and the bunny type.
        // OnAddNewPos shows it once the route takes its first step. Nothing happens if selObj is
        // already selected.
        if (selObjList.Contains(selObj))
        {
            return;
        }
        GameObject newPath = GameObject.Instantiate(Path, PathTrans);
        newPath.transform.localPosition = selObj.transform.localPosition;
        newPath.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        SelectButton button = selObj.GetComponent<SelectButton>();
        newPath.GetComponent<SelPath>().InitPath(button.Pos, cell_width, cell_height, bunnyType);
        pathObjList.Add(newPath);
        selObjList.Add(selObj);

        newPath.SetActive(false);
    }

    private void ResetSelObj()
    {
        // Drops the drawn path objects and the chosen bunny type but does not touch CurSelObjList;
        // both callers use it only when that list is already empty.
        IsMoving = false;
        CurBunnyType = BUNNY_TYPE.BUNNY_TYPE_INVALID;
        while (CurPathObjList.Count > 0)
        {
            GameObject obj = CurPathObjList[0];
            CurPathObjList.RemoveAt(0);
            Destroy(obj);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Any press stops a running tutorial first, even a press that is then ignored during
        // speed-up.
        if (hasHelper)
        {
            gameObject.SendMessage("StopTutorial");
        }

        if (IsSpeedUp)
        {
            return;
        }
        // With nothing selected, the reset also clears IsMoving and CurBunnyType before the checks
        // below.
        if (CurSelObjList.Count == 0)
        {
            ResetSelObj();
        }

        // While idle, a press on a bunny starts a route only when no bunny is chosen and this one
        // is not already selected; the draw-note pitch restarts at 9. While a bunny moves, a press
        // on any cell of its route calls SpeedUpMove instead.
        GameObject selObj = eventData.selectedObject;
        if (!IsMoving)
        {
            if (selObj && selObj.tag == GRID_OBJ_TAG_BUNNY && !CurSelObjList.Contains(selObj) && CurBunnyType == BUNNY_TYPE.BUNNY_TYPE_INVALID)
            {
                SoundManager.PlaySFX("hud_Button_Small_01", false, 0);
                pathDrawNoteIndex = 9;
                Bunny bunny = selObj.GetComponent<Bunny>();
                CurBunnyType = bunny.Type;
                AddFirstSelObj(selObj, CurBunnyType, ref CurPathObjList, ref CurSelObjList);
            }
        }else{
            if(selObj && CurSelObjList.Contains(selObj))
            {
                BunnyObj.GetComponent<Bunny>().SpeedUpMove(CurSelObjList, CurPathObjList, HoleList);

            }
        }
    }

    EATING_TYPE GetPreSelEatingType()
    {
        // Eating type of the last selected cell. Returns INVALID while only the bunny is selected
        // or when the last cell has no Eating. OnPointerEnter uses it to stop a route from going
        // past a hole.
        if (CurSelObjList.Count > 1)
        {
            Eating eating = CurSelObjList[CurSelObjList.Count - 1].GetComponent<Eating>();
            if (eating != null)
            {
                return eating.Type;
            }
        }

        return EATING_TYPE.EATING_TYPE_INVALID;
    }

    HOLE_TYPE GetPreSelHoleType()
    {
        // HoldType of the last selected cell when that cell is a hole, otherwise
        // HOLE_TYPE_INVALID. As above, a route holding only the bunny gives the invalid value.
        if (CurSelObjList.Count > 1)
        {
            Eating eating = CurSelObjList[CurSelObjList.Count - 1].GetComponent<Eating>();
            if (eating != null && EATING_TYPE.EATING_TYPE_HOLE == eating.Type)
            {
                return eating.HoldType;
            }
        }

        return HOLE_TYPE.HOLE_TYPE_INVALID;
    }
    bool CheckPos(SelectBtnPos newPos)
    {
        if (newPos == null)
        {
            Debug.Log("CheckPos newPos is null");
            return false;
        }
        // A step is allowed only when newPos is a four-way neighbour of the last selected cell, is
        // not that cell, holds no bunny other than the dragged one, and, for a tunnel hole, has a
        // partner holding no other bunny. With nothing selected, the result is false.
        bool checkAdjacent = false;
        if (CurSelObjList.Count > 0)
        {
            SelectBtnPos selPos = CurSelObjList[CurSelObjList.Count - 1].GetComponent<SelectButton>().Pos;
            if ((selPos.Row == newPos.Row && Mathf.Abs(selPos.Col - newPos.Col) == 1)
            || (selPos.Col == newPos.Col && Mathf.Abs(selPos.Row - newPos.Row) == 1))
            {
                checkAdjacent = true;
            }

            if (selPos.Row == newPos.Row && selPos.Col == newPos.Col)
            {
                return false;
            }

            if (ObjGrid[newPos.Row, newPos.Col, (int)GRIDLAYER_INDEX.BUNNY] != null && ObjGrid[newPos.Row, newPos.Col, (int)GRIDLAYER_INDEX.BUNNY] != CurSelObjList[0])
            {
                return false;
            }

            if (ObjGrid[newPos.Row, newPos.Col, (int)GRIDLAYER_INDEX.GRIDOBJ] != null)
            {
                GameObject selEatObj = ObjGrid[newPos.Row, newPos.Col, (int)GRIDLAYER_INDEX.GRIDOBJ];

                Eating selEat = selEatObj.GetComponent<Eating>();
                if (selEat && EATING_TYPE.EATING_TYPE_HOLE == selEat.Type
                         && HOLE_TYPE.HOLE_TYPE_INVALID != selEat.HoldType)
                {
                    // The partner is the first other hole in HoleList with the same HoldType. If a
                    // different bunny sits on it, the tunnel cannot be entered.
                    foreach (GameObject item in HoleList)
                    {
                        if (item == selEatObj)
                        {
                            continue;
                        }
                        if (item.GetComponent<Eating>().HoldType == selEat.HoldType)
                        {
                            SelectBtnPos pos = item.GetComponent<SelectButton>().Pos;
                            if (ObjGrid[pos.Row, pos.Col, (int)GRIDLAYER_INDEX.BUNNY] != null && ObjGrid[pos.Row, pos.Col, (int)GRIDLAYER_INDEX.BUNNY] != CurSelObjList[0])
                            {
                                return false;
                            }
                            break;
                        }
                    }
                }
            }
        }
        return checkAdjacent;
    }

    #endregion

    #region 寻找路径

    private GRID_TYPE[,] InitFoodArray()
    {
        // Every cell starts INVALID, meaning the solver cannot walk it. Only cells with a GRIDOBJ
        // Eating, or with nothing but an Empty object, get another type.
        GRID_TYPE[,] foodArray = new GRID_TYPE[map_xml_data_.height, map_xml_data_.width];
        for (int y = 0; y < map_xml_data_.height; y++)
        {
            for (int x = 0; x < map_xml_data_.width; x++)
            {
                foodArray[y, x] = GRID_TYPE.INVALID;
                GameObject selObj = ObjGrid[y, x, (int)GRIDLAYER_INDEX.GRIDOBJ];
                if (selObj != null)
                {
                    if (selObj.GetComponent<Eating>() == null)
                    {
                        continue;
                    }
                    EATING_TYPE type = selObj.GetComponent<Eating>().Type;
                    // Food types are cast straight from EATING_TYPE to GRID_TYPE, so the two enums
                    // share values for these. An Eating of EATING_TYPE_EMPTY, or any type not
                    // listed, stays INVALID.
                    switch (type)
                    {
                        case (EATING_TYPE.EATING_TYPE_INVALID):
                            {

                            }
                            continue;
                        case (EATING_TYPE.EATING_TYPE_CARROT):
                        case (EATING_TYPE.EATING_TYPE_LETTUCE):
                        case (EATING_TYPE.EATING_TYPE_SQUASH):
                        case (EATING_TYPE.EATING_TYPE_FLOWER):
                            {
                                foodArray[y, x] = (GRID_TYPE)type;
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_MUSHROOM):
                            {
                                // A mushroom takes the food type shown at that cell in the helper
                                // map when a helper exists, so the solver treats it as that food.
                                if (solution_helper_data_ == null)
                                {
                                    foodArray[y, x] = (GRID_TYPE)type;
                                }
                                else
                                {
                                    foodArray[y, x] = (GRID_TYPE)GetTypeFromSolutionHelper(y, x);
                                }
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_HOLE):
                            {
                                // A hole with no pair becomes HOLE, the end point of a route. A
                                // paired hole becomes TUNNEL, which the solver can pass through.
                                foodArray[y, x] = selObj.GetComponent<Eating>().HoldType == HOLE_TYPE.HOLE_TYPE_INVALID ? GRID_TYPE.HOLE : GRID_TYPE.TUNNEL;
                            }
                            break;
                    }
                }
                else if (ObjGrid[y, x, (int)GRIDLAYER_INDEX.EMPTY] != null)
                {
                    foodArray[y, x] = GRID_TYPE.EMPTY;
                }
            }
        }

        return foodArray;
    }

    /// <summary>
    /// Must run before StartSelectPath. It builds the solver's snapshot: the food grid, bunny
    /// positions and eaten flags indexed by bunny type, tunnel pairs, food counts and the fence
    /// grid. Recover runs before IsMoving is set true, which would skip it, so a drag left on the
    /// board is cleared.
    /// </summary>
    public void SelectPathInit()
    {
        FindingAndBunnyMoving = false;
        Recover();
        IsMoving = true;
        Array.Clear(SelPathBunnyPos, 0, SelPathBunnyPos.Length);
        // Every eaten flag and position slot is cleared first, so a bunny no longer on the board
        // stays null and the search skips it.
        for (int i = 0; i < SelPathBunnyEated.Count(); ++i)
        {
            SelPathBunnyEated[i] = false;
        }

        SelPathFoodArray = InitFoodArray();

        Dictionary<GRID_TYPE, int> foodCountDic = new Dictionary<GRID_TYPE, int>();

        for (int y = 0; y < map_xml_data_.height; ++y)
        {
            for (int x = 0; x < map_xml_data_.width; ++x)
            {
                // Each bunny also gets a zero count under its food type, so a bunny whose food is
                // all gone still appears in FoodCountDic. Two bunnies of one type make Add throw.
                GameObject selObj = ObjGrid[y, x, (int)GRIDLAYER_INDEX.BUNNY];
                if (selObj != null)
                {
                    var bunny = selObj.GetComponent<Bunny>();
                    int idx = (int)bunny.Type;
                    SelPathBunnyEated[idx] = bunny.Eated;
                    SelPathBunnyPos[idx] = selObj.GetComponent<SelectButton>().Pos;
                    foodCountDic.Add(GRID_TYPE.CARROT + idx - (int)BUNNY_TYPE.BUNNY_TYPE_CARROT, 0);
                }
            }
        }

        rightPathList.Clear();
        // Tunnel pairs are built only on the first call. Each HoldType is expected on exactly two
        // holes: a third makes Add throw on an existing key, and a lone hole gets no entry.
        if (null == TunnelPos)
        {
            TunnelPos = new Dictionary<SelectBtnPos, SelectBtnPos>(SelectBtnPosComparer.Comp);
            foreach (GameObject holeObj in HoleList)
            {
                HOLE_TYPE holeType = holeObj.GetComponent<Eating>().HoldType;
                SelectBtnPos pos = holeObj.GetComponent<SelectButton>().Pos;
                if (TunnelPos.ContainsKey(pos))
                {
                    continue;
                }
                foreach (GameObject otherHoleObj in HoleList)
                {
                    if (otherHoleObj == holeObj)
                    {
                        continue;
                    }
                    if (otherHoleObj.GetComponent<Eating>().HoldType == holeType)
                    {
                        SelectBtnPos otherPos = otherHoleObj.GetComponent<SelectButton>().Pos;
                        TunnelPos.Add(pos, otherPos);
                        TunnelPos.Add(otherPos, pos);
                    }
                }
            }
        }

        FoodCountDic.Clear();
        for (int y = 0; y < map_xml_data_.height; ++y)
        {
            for (int x = 0; x < map_xml_data_.width; ++x)
            {
                GRID_TYPE type = SelPathFoodArray[y, x];
                // Only the four plain foods are counted; mushrooms, holes and tunnels are not.
                if (!(type >= GRID_TYPE.CARROT && type <= GRID_TYPE.FLOWER))
                {
                    continue;
                }
                if (foodCountDic.ContainsKey(type))
                {
                    foodCountDic[type]++;
                    continue;
                }
                foodCountDic.Add(type, 1);
            }
        }
        // Sorting by count, largest first, makes SelectPath try the bunny with the most food
        // first. With 5 carrots and 2 lettuces, the carrot bunny is tried before the lettuce one.
        FoodCountDic = foodCountDic.OrderByDescending(p => p.Value).ToDictionary(p => p.Key, o => o.Value);
        // SolutionFences must be set before any search runs, because CheckAllPass reads it.
        if (solution_helper_data_ != null)
        {
            InitFencesData(ref SolutionFences, solution_helper_data_);
        }
        else
        {
            SolutionFences = Fences;
        }
    }

    public void StartSelectPath()
    {
        try
        {
            // Up to three passes, each tried only when the previous one fails: a plain search;
            // then BunnyTryMove, which also tries walking bunnies through tunnels first; then both
            // again with FindingAndBunnyMoving set, so that failures nested inside FindPathCheck
            // also try moving bunnies. The result lives in rightPathList and SelPathBunnyPos
            // rather than in a return value.
            if (!SelectPath())
            {
                Debug.LogWarning("移动之前调换位置");
                if (!BunnyTryMove())
                {
                    Debug.LogWarning("移动过程中调换位置");

                    FindingAndBunnyMoving = true;
                    if (!SelectPath())
                    {
                        Debug.LogWarning("移动过程中调换位置, 移动过程中调换位置");
                        BunnyTryMove();
                    }
                }
            }
        }
        catch (System.Exception)
        {
            throw;
        }

    }

    bool BunnyTryMove(List<int> excludeList = null)
    {
        // Depth-first search over which bunnies to reposition first. excludeList holds the bunnies
        // already chosen on this branch so none is tried twice, and a bunny that cannot step
        // anywhere is skipped.
        if (IsStop)
        {
            return false;
        }

        if (excludeList == null)
        {
            excludeList = new List<int>();
        }
        for (int i = 0; i < SelPathBunnyPos.Count(); i++)
        {
            if (SelPathBunnyPos[i] == null)
            {
                continue;
            }
            if (excludeList.Contains(i))
            {
                continue;
            }
            if (!CheckBunnyCanMove((GRID_TYPE)i))
            {
                continue;
            }
            // First the bunny is just marked as handled and the full search is retried; then the
            // method recurses so another bunny can move.
            excludeList.Add(i);
            if (SelectPath())
            {
                return true;
            }
            else if (BunnyTryMove(excludeList))
            {
                return true;
            }
            // Next, each TunnelPos key is tried as an entrance: NewAStar walks the bunny there
            // from a cleared pair memo, its solver position moves to the paired exit, and the
            // search runs again. The walk is saved as a segment only after the rest succeeds, so
            // it is appended after the segments it made possible. On failure the old position is
            // restored.
            SelectBtnPos old_pos = SelPathBunnyPos[i];
            foreach (KeyValuePair<SelectBtnPos, SelectBtnPos> pair in TunnelPos)
            {
                List<List<SelectBtnPos>> aStarList = new List<List<SelectBtnPos>>();
                List<SelectBtnPos> foodPathList = new List<SelectBtnPos>();
                NewAStarPathPair.Clear();
                if (NewAStar(SelPathFoodArray, SelPathBunnyPos[i], pair.Key, ref aStarList, SelPathBunnyEated[i], ref foodPathList, (GRID_TYPE)i))
                {
                    SelPathBunnyPos[i] = pair.Value;
                    if (SelectPath())
                    {
                        rightPathList.Add(new PathSegment((GRID_TYPE)i, ConnectPathList(ref aStarList)));
                        return true;
                    }
                    else if (BunnyTryMove(excludeList))
                    {
                        rightPathList.Add(new PathSegment((GRID_TYPE)i, ConnectPathList(ref aStarList)));
                        return true;
                    }
                    else
                    {
                        SelPathBunnyPos[i] = old_pos;
                    }
                }
            }
            // Removing i again lets sibling branches of the recursion consider this bunny.
            excludeList.Remove(i);
        }
        return false;
    }

    void DumpBunnyPos()
    {
        // Debug dump of the non-null solver bunny positions on one line.
        string text = "";
        foreach (SelectBtnPos pos in SelPathBunnyPos)
        {
            if (null != pos)
            {
                text = text + pos.ToString() + " ";
            }
        }
        text = text + "\n";
        WriteDebugLogToFile(text);
}

    bool SelectPath()
    {
        // Top step of the recursive search. For each remaining bunny in FoodCountDic order, and
        // each plain hole in row-major order, FindPathFromHole tries to build a complete route
        // ending at that hole. The first success returns true, with every later bunny already
        // routed by the nested calls.
        if (IsStop)
        {
            return false;
        }

        foreach (KeyValuePair<GRID_TYPE, int> pair in FoodCountDic)
        {
            GRID_TYPE key = pair.Key;
            int idx = (int)key;
            if (null == SelPathBunnyPos[idx])
            {
                continue;
            }
            for (int y = 0; y < map_xml_data_.height; ++y)
            {
                for (int x = 0; x < map_xml_data_.width; ++x)
                {
                    if (SelPathFoodArray[y, x] != GRID_TYPE.HOLE)
                    {
                        continue;
                    }
                    // The bunny's Eated flag travels with the search so the A* steps can refuse
                    // EMPTY cells for it.
                    if (FindPathFromHole(SelPathFoodArray, new SelectBtnPos(y, x), ref rightPathList, key, SelPathBunnyEated[idx]))
                    {
                        return true;
                    }
                }
            }
        }

        // When no route is found, the search still succeeds if no bunny is left to route. This is
        // the base case that ends the recursion once FindPathCheck has nulled the last bunny.
        return CheckSelPathBunnyPosIsEmpty();
    }

    bool CheckSelPathBunnyPosIsEmpty()
    {
        // True when every solver bunny slot is null.
        foreach (var item in SelPathBunnyPos)
        {
            if (item != null)
            {
                return false;
            }
        }
        return true;
    }

    int GetSelPathBunnyCount()
    {
        // Number of bunnies still to route. FindPathCheck requires the mushrooms to be gone when
        // this count is one.
        int count = 0;
        foreach (var item in SelPathBunnyPos)
        {
            if (item != null)
            {
                count += 1;
            }
        }
        return count;
    }

    public void ShowHintPath()
    {
        // Rebuilds the hint drawing from rightPathList: old hint path objects are destroyed and
        // both hint lists emptied.
        foreach (GameObject obj in HintsPathObjList)
        {
            Destroy(obj);
        }
        HintsPathObjList.Clear();
        HintsSelObjList.Clear();

        // An empty solution is only logged; the loop below then draws nothing.
        if (rightPathList.Count == 0)
        {
            Debug.LogError("No Result");
        }
        HashSet<BUNNY_TYPE> startedTypes = new HashSet<BUNNY_TYPE>();
        foreach (PathSegment item in rightPathList)
        {
            BUNNY_TYPE type = (BUNNY_TYPE)(item.Type);
            // Each segment is walked from its last position to its first. The first position met
            // for a bunny type starts a hint path there, and later positions extend it through
            // OnSelectEating. Reaching a tunnel ends that path, so the next position starts a new
            // one.
            for (int i = item.PathList.Count - 1; i >= 0; --i)
            {
                SelectBtnPos pos = item.PathList[i];
                if (!startedTypes.Contains(type))
                {
                    AddFirstSelObj(GetObjFromPos(pos), type, ref HintsPathObjList, ref HintsSelObjList);
                    startedTypes.Add(type);
                    continue;
                }
                OnSelectEating(GetObjFromPos(pos), ref HintsSelObjList, ref HintsPathObjList, type);
                if (SelPathFoodArray[pos.Row, pos.Col] == GRID_TYPE.TUNNEL)
                {
                    startedTypes.Remove(type);
                }
            }
        }
        // Clears the IsMoving that SelectPathInit set, so the player can draw again.
        IsMoving = false;
    }

    public Coroutine BunnyMoveByHint()
    {
        try
        {
            // Uses up one hint when any are left, but still runs when Hints is already zero. With
            // no solution it logs, clears IsMoving and returns null.
            if (rightPathList.Count == 0)
            {
                Debug.LogError("No Result");
                IsMoving = false;
                return null;
            }
            if (GameControler.Instance.Hints > 0)
            {
                GameControler.Instance.Hints--;
            }
            return StartCoroutine(BunnyMoveByHintsCoroutine());
        }
        catch (System.Exception)
        {
            throw;
        }
    }

    IEnumerator BunnyMoveByHintsCoroutine()
    {

        // Replays the solution from the end of rightPathList, where the first move is stored. It
        // draws each bunny's route into the player's drag lists, and at each tunnel reached before
        // any food it runs BunnyStartMove and waits for it. It stops at the first food, mushroom
        // or plain hole, leaving the route drawn up to that cell.
        bool haveFood = false;
        HashSet<BUNNY_TYPE> startedTypes = new HashSet<BUNNY_TYPE>();
        for (int rp = rightPathList.Count - 1; rp >= 0; rp--)
        {
            PathSegment item = rightPathList[rp];
            BUNNY_TYPE type = (BUNNY_TYPE)(item.Type);
            // A segment for a different bunny discards the current drawing and switches
            // CurBunnyType.
            if (type != CurBunnyType)
            {
                foreach (GameObject obj in CurPathObjList)
                {
                    Destroy(obj);
                }
                CurPathObjList.Clear();
                CurSelObjList.Clear();
                CurBunnyType = type;
            }
            for (int i = 0; !haveFood && i < item.PathList.Count; ++i)
            {
                SelectBtnPos pos = item.PathList[i];
                // The first position for a bunny, or the first one after a tunnel move, starts a
                // new route there; any other cell is added unless it is a plain hole.
                if (!startedTypes.Contains(CurBunnyType))
                {
                    AddFirstSelObj(GetObjFromPos(pos), CurBunnyType, ref CurPathObjList, ref CurSelObjList);
                    startedTypes.Add(CurBunnyType);
                    continue;
                }
                if ((!haveFood || SelPathFoodArray[pos.Row, pos.Col] != GRID_TYPE.TUNNEL) && SelPathFoodArray[pos.Row, pos.Col] != GRID_TYPE.HOLE)
                {
                    OnSelectEating(GetObjFromPos(pos), ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                }
                switch (SelPathFoodArray[pos.Row, pos.Col])
                {
                    case GRID_TYPE.INVALID:
                        {
                            break;
                        }
                    case GRID_TYPE.CARROT:
                    case GRID_TYPE.LETTUCE:
                    case GRID_TYPE.SQUASH:
                    case GRID_TYPE.FLOWER:
                    case GRID_TYPE.MUSHROOM:
                        {
                            haveFood = true;
                            break;
                        }
                    case GRID_TYPE.HOLE:
                        {
                            haveFood = true;
                            break;
                        }
                    case GRID_TYPE.TUNNEL:
                        {
                            if (!haveFood)
                            {
                                // The bunny walks the drawn route into the tunnel before the loop
                                // goes on. The started mark is then dropped so the exit cell
                                // begins a fresh route, and if the tunnel ends this segment,
                                // CorrectNextPath removes it from the head of the bunny's next
                                // segment.
                                yield return BunnyStartMove();
                                startedTypes.Remove(CurBunnyType);
                                if (i == item.PathList.Count - 1)
                                {
                                    CorrectNextPath(rp, ref rightPathList, item.PathList[i]);
                                }
                            }
                            break;
                        }
                    default:
                        continue;
                }
            }
            if (haveFood)
            {
                break;
            }
        }
        IsMoving = false;
    }

    private void AddTunnelPosToNextPath(int curIdx, ref List<PathSegment> pathSegList, SelectBtnPos pos)
    {

        // Finds the same bunny's next segment, the nearest earlier index in pathSegList, and puts
        // the tunnel position at its head when it is not already there. Nothing happens when pos
        // is not a tunnel.
        PathSegment cur = pathSegList[curIdx];
        if (SelPathFoodArray[pos.Row, pos.Col] != GRID_TYPE.TUNNEL)
        {
            return;
        }
        for (int i = curIdx - 1; i >= 0; i--)
        {
            if (pathSegList[i].Type == cur.Type)
            {
                List<SelectBtnPos> pathList = pathSegList[i].PathList;
                if (pathList.Count > 0 && !SelectBtnPosComparer.Comp.Equals(pathList[0], pos))
                {
                    pathList.Insert(0, pos);
                    Debug.LogError("AddTunnelPosToNextPath");
                }
                return;
            }
        }
    }

    private void CorrectNextPath(int curIdx, ref List<PathSegment> pathSegList, SelectBtnPos pos)
    {

        // Counterpart of AddTunnelPosToNextPath: when pos is a tunnel and the same bunny's next
        // segment, at the nearest earlier index, starts with it, that first position is removed so
        // the tunnel is not replayed.
        PathSegment cur = pathSegList[curIdx];
        if (SelPathFoodArray[pos.Row, pos.Col] != GRID_TYPE.TUNNEL)
        {
            return;
        }
        for (int i = curIdx - 1; i >= 0; i--)
        {
            if (pathSegList[i].Type == cur.Type)
            {
                List<SelectBtnPos> pathList = pathSegList[i].PathList;
                if (pathList.Count > 0 && SelectBtnPosComparer.Comp.Equals(pathList[0], pos))
                {
                    pathList.RemoveAt(0);
                    Debug.LogError("CorrectNextPath");
                }
                return;
            }
        }
    }

    private bool CheckIsFood(GRID_TYPE type, GRID_TYPE eatType)
    {
        // Cells a bunny of eatType may step onto while eating: its own food, any mushroom, and
        // tunnels.
        switch (type)
        {
            case GRID_TYPE.CARROT:
            case GRID_TYPE.LETTUCE:
            case GRID_TYPE.SQUASH:
            case GRID_TYPE.FLOWER:
                return type == eatType;
            case GRID_TYPE.MUSHROOM:
            case GRID_TYPE.TUNNEL:
                return true;
            default:
                return false;
        }
    }

    private bool CheckIsRealFood(GRID_TYPE eatType)
    {
        // True only for the four plain foods.
        switch (eatType)
        {
            case GRID_TYPE.CARROT:
            case GRID_TYPE.LETTUCE:
            case GRID_TYPE.SQUASH:
            case GRID_TYPE.FLOWER:
                return true;
            default:
                return false;
        }
    }

    private bool FindPathFromHoleByDir(GRID_TYPE[,] food_array, SelectBtnPos holePos, ref List<PathSegment> typePathList, SelectBtnPos dirPos, GRID_TYPE eatType, bool eated)
    {
        // Starts a route at the hole when the neighbour dirPos holds the bunny's food, a mushroom
        // or a tunnel. FindPath then grows the route away from the hole. On success the food route
        // is stored reversed, so it runs toward the hole, and the joined A* walk from the bunny's
        // start is added after it; reading the list from its end therefore gives the walk first.
        if (SelBtnPosValid(dirPos) && CheckIsFood(food_array[dirPos.Row, dirPos.Col], eatType))
        {
            List<SelectBtnPos> pathList = new List<SelectBtnPos>();
            List<List<SelectBtnPos>> aStarPathList = new List<List<SelectBtnPos>>();
            pathList.Add(holePos);
            // pathList starts with the hole, so the last entry, which FindPathCheck uses as the A*
            // target, is the far end of the food route.
            if (FindPath(food_array, holePos, eatType, ref pathList, eated, ref aStarPathList))
            {
                pathList.Reverse();
                PathSegment segment = new PathSegment(eatType, pathList);
                typePathList.Add(segment);
                segment = new PathSegment(eatType, ConnectPathList(ref aStarPathList));
                typePathList.Add(segment);
                return true;
            }
            pathList.Clear();
            return false;
        }
        return false;
    }

    private bool CheckBunnyMovePos(SelectBtnPos from, SelectBtnPos to, GRID_TYPE eatType)
    {
        // A neighbour counts as a possible first step when it is on the board, the solver fences
        // allow the move, and it is the bunny's food, a mushroom, a tunnel, or an EMPTY cell with
        // no bunny on it.
        if (SelBtnPosValid(to) && CheckAllPass(from, to))
        {
            if (CheckIsFood(SelPathFoodArray[to.Row, to.Col], eatType))
            {
                return true;
            }
            else if (AStarCheckIsBunny(to))
            {
                return false;
            }
            else if (SelPathFoodArray[to.Row, to.Col] == GRID_TYPE.EMPTY)
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckBunnyCanMove(GRID_TYPE eatType)
    {
        // Returns false for a bunny already routed. Otherwise returns true when any of its four
        // neighbours, tested up, down, left and right, passes CheckBunnyMovePos.
        int idx = (int)eatType;
        if (SelPathBunnyPos[idx] == null)
        {
            return false;
        }
        SelectBtnPos beginPos = SelPathBunnyPos[idx];
        SelectBtnPos t_pos = new SelectBtnPos(beginPos.Row - 1, beginPos.Col);
        if (CheckBunnyMovePos(beginPos, t_pos, eatType))
        {
            return true;
        }
        SelectBtnPos b_pos = new SelectBtnPos(beginPos.Row + 1, beginPos.Col);
        if (CheckBunnyMovePos(beginPos, b_pos, eatType))
        {
            return true;
        }
        SelectBtnPos l_pos = new SelectBtnPos(beginPos.Row, beginPos.Col - 1);
        if (CheckBunnyMovePos(beginPos, l_pos, eatType))
        {
            return true;
        }
        SelectBtnPos r_pos = new SelectBtnPos(beginPos.Row, beginPos.Col + 1);
        if (CheckBunnyMovePos(beginPos, r_pos, eatType))
        {
            return true;
        }
        return false;
    }

    private bool FindPathFromHole(GRID_TYPE[,] food_array, SelectBtnPos holePos, ref List<PathSegment> typePathList, GRID_TYPE eatType, bool eated)
    {
        // A bunny boxed in on all sides is skipped before any search. Otherwise the hole's
        // neighbours are tried up, down, left and then right.
        if (!CheckBunnyCanMove(eatType))
        {
            return false;
        }
        SelectBtnPos t_pos = new SelectBtnPos(holePos.Row - 1, holePos.Col);
        if (FindPathFromHoleByDir(food_array, holePos, ref typePathList, t_pos, eatType, eated))
        {
            return true;
        }
        SelectBtnPos b_pos = new SelectBtnPos(holePos.Row + 1, holePos.Col);
        if (FindPathFromHoleByDir(food_array, holePos, ref typePathList, b_pos, eatType, eated))
        {
            return true;
        }
        SelectBtnPos l_pos = new SelectBtnPos(holePos.Row, holePos.Col - 1);
        if (FindPathFromHoleByDir(food_array, holePos, ref typePathList, l_pos, eatType, eated))
        {
            return true;
        }
        SelectBtnPos r_pos = new SelectBtnPos(holePos.Row, holePos.Col + 1);
        if (FindPathFromHoleByDir(food_array, holePos, ref typePathList, r_pos, eatType, eated))
        {
            return true;
        }
        return false;
    }

    private bool CheckIsDeadCycle(GRID_TYPE[,] food_array, List<SelectBtnPos> pathList, SelectBtnPos newPos)
    {
        // Rejects entering a tunnel when it would loop. The first scan looks only at the run of
        // tunnel cells at the end of the path and rejects newPos if it is found there at an even
        // distance from the end: for a path ending A, B after a jump from A to B, A is 2 back and
        // is refused.
        for (int i = pathList.Count - 1; i >= 0; --i)
        {
            SelectBtnPos pos = pathList[i];
            if (food_array[pos.Row, pos.Col] != GRID_TYPE.TUNNEL)
            {
                break;
            }
            if (SelectBtnPosComparer.Comp.Equals(pos, newPos))
            {
                if (((pathList.Count - i) % 2) == 0)
                {
                    return true;
                }
            }
        }
        // The second scan skips non-tunnel cells and rejects newPos when it is the most recent
        // tunnel cell on the path.
        for (int i = pathList.Count - 1; i >= 0; --i)
        {
            SelectBtnPos pos = pathList[i];
            if (food_array[pos.Row, pos.Col] != GRID_TYPE.TUNNEL)
            {
                continue;
            }
            if (!SelectBtnPosComparer.Comp.Equals(pos, newPos))
            {
                break;
            }
            return true;
        }
        return false;
    }

    private void DumpPathList(BUNNY_TYPE bType, ref List<SelectBtnPos> pathList, string prefix)
    {
        // Debug dump of a path as (row,col) pairs after a prefix and the bunny type.
        string text = prefix + " " + bType.ToString() + " ";
        foreach (SelectBtnPos pos in pathList)
        {
            text = text + "(" + pos.Row + "," + pos.Col + ")";
        }
        text = text + "\n";
        WriteDebugLogToFile(text);
    }

    private void WriteDebugLogToFile(string strLog)
    {
        // Writes to the Unity log and also appends the text to a fixed file path.
        Debug.Log(strLog);
        System.IO.File.AppendAllText("C://Users//Administrator//Desktop//pathlist.txt", strLog);
    }

    private bool SelBtnPosValid(SelectBtnPos pos)
    {
        // True when pos lies inside the map. Neighbour positions built as row or column plus or
        // minus 1 rely on this check before indexing.
        if (pos.Row >= 0 && pos.Row < map_xml_data_.height
            && pos.Col >= 0 && pos.Col < map_xml_data_.width)
        {
            return true;
        }
        return false;
    }

    private List<SelectBtnPos> ConnectPathList(ref List<List<SelectBtnPos>> pathListList)
    {
        // Each A* piece arrives end first, so inserting every position at the front reverses it.
        // Pieces are stored last leg first, so the result runs from the bunny's start to the
        // route's end: pieces [E, …, K] and then [V, …, S] give [S, …, V, K, …, E]. A piece whose
        // first position equals the current head is not repeated.
        List<SelectBtnPos> pathList = new List<SelectBtnPos>();
        foreach (List<SelectBtnPos> item in pathListList)
        {
            for (int i = 0; i < item.Count; i++)
            {
                if (i == 0 && pathList.Count > 0 && SelectBtnPosComparer.Comp.Equals(pathList[0], item[0]))
                {
                    continue;
                }
                pathList.Insert(0, item[i]);
            }
        }
        return pathList;
    }

    private bool FindPathByDir(GRID_TYPE[,] food_array, SelectBtnPos dirPos, GRID_TYPE eat_type, ref List<SelectBtnPos> pathList, bool eated, ref List<List<SelectBtnPos>> aStarPathList)
    {
        // One step of the depth-first food search. dirPos must hold the bunny's food, a mushroom
        // or a tunnel, and the solver fences must allow the move from the path's last cell.
        if (IsStop)
        {
            return false;
        }

        if (SelBtnPosValid(dirPos))
        {
            if (food_array[dirPos.Row, dirPos.Col] == eat_type || food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.MUSHROOM || food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.TUNNEL)
            {
                if (CheckAllPass(pathList[pathList.Count - 1], dirPos))
                {
                    if (food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.TUNNEL && CheckIsDeadCycle(food_array, pathList, dirPos))
                    {
                        return false;
                    }

                    // A food cell is marked INVALID while it is on the path so it cannot be eaten
                    // twice. A tunnel is recorded and the search jumps to its partner, which is
                    // recorded too; tunnels stay TUNNEL.
                    pathList.Add(dirPos);

                    // 隧道点
                    GRID_TYPE oldType = food_array[dirPos.Row, dirPos.Col];
                    if (food_array[dirPos.Row, dirPos.Col] != GRID_TYPE.TUNNEL)
                    {
                        food_array[dirPos.Row, dirPos.Col] = GRID_TYPE.INVALID;
                    }

                    if (food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.TUNNEL)
                    {
                        dirPos = TunnelPos[dirPos];
                        pathList.Add(dirPos);
                    }
                    // After each step, FindPathCheck asks whether this route finishes the bunny's
                    // job; if not, the search continues from the new end.
                    if (FindPathCheck(food_array, eat_type, ref pathList, ref aStarPathList, eated))
                    {
                        return true;
                    }
                    else if (FindPath(food_array, dirPos, eat_type, ref pathList, eated, ref aStarPathList))
                    {
                        return true;
                    }
                    // Backtracking: the step is popped, which removes two entries for a tunnel
                    // jump, and an eaten cell gets its old type back.
                    if (pathList.Count > 0)
                    {
                        pathList.RemoveAt(pathList.Count - 1);
                        if (food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.TUNNEL)
                        {
                            pathList.RemoveAt(pathList.Count - 1);
                        }
                        if (food_array[dirPos.Row, dirPos.Col] == GRID_TYPE.INVALID)
                        {
                            food_array[dirPos.Row, dirPos.Col] = oldType;
                        }
                    }
                }
            }
        }
        return false;
    }

    private bool CheckPosNeighborIsArrived(GRID_TYPE[,] food_array, SelectBtnPos from, SelectBtnPos to)
    {
        // A neighbour counts as a way in when it is EMPTY or a tunnel and the solver fences allow
        // the step.
        if (SelBtnPosValid(to))
        {
            if (food_array[to.Row, to.Col] == GRID_TYPE.EMPTY || food_array[to.Row, to.Col] == GRID_TYPE.TUNNEL)
            {
                if (CheckAllPass(from, to))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool CheckPosIsArrived(GRID_TYPE[,] food_array, SelectBtnPos pos)
    {
        // True when the bunny could reach pos from at least one of its four sides. FindPathCheck
        // uses it on the route's last cell before trying A*.
        SelectBtnPos t_pos = new SelectBtnPos(pos.Row - 1, pos.Col);
        if (CheckPosNeighborIsArrived(food_array, pos, t_pos))
        {
            return true;
        }
        SelectBtnPos b_pos = new SelectBtnPos(pos.Row + 1, pos.Col);
        if (CheckPosNeighborIsArrived(food_array, pos, b_pos))
        {
            return true;
        }
        SelectBtnPos l_pos = new SelectBtnPos(pos.Row, pos.Col - 1);
        if (CheckPosNeighborIsArrived(food_array, pos, l_pos))
        {
            return true;
        }
        SelectBtnPos r_pos = new SelectBtnPos(pos.Row, pos.Col + 1);
        if (CheckPosNeighborIsArrived(food_array, pos, r_pos))
        {
            return true;
        }
        return false;
    }

    private bool CheckEatAllFood(GRID_TYPE[,] food_array, GRID_TYPE eatType)
    {
        // True when no cell of eatType is left in food_array. Cells on the current route count as
        // gone because they are INVALID.
        for (int y = 0; y < map_xml_data_.height; ++y)
        {
            for (int x = 0; x < map_xml_data_.width; ++x)
            {
                if (food_array[y, x] == eatType)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private bool CheckBunnyOnPathTunnel(GRID_TYPE[,] food_array, ref List<SelectBtnPos> pathList)
    {
        // True when any tunnel cell on the route has a bunny that is still to be routed standing
        // on it.
        foreach (SelectBtnPos pos in pathList)
        {
            if (food_array[pos.Row, pos.Col] != GRID_TYPE.TUNNEL)
            {
                continue;
            }
            foreach (SelectBtnPos bPos in SelPathBunnyPos)
            {
                if (null != bPos && SelectBtnPosComparer.Comp.Equals(pos, bPos))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool FindPathCheck(GRID_TYPE[,] food_array, GRID_TYPE eat_type, ref List<SelectBtnPos> pathList, ref List<List<SelectBtnPos>> aStarPathList, bool eated)
    {
        // Decides whether the route in pathList finishes this bunny. All its food must be on the
        // route, the mushrooms must be gone when it is the last bunny, no waiting bunny may stand
        // on a tunnel of the route, the route's last cell needs an open side, and NewAStar must
        // join the bunny's position to that cell.
        if (!CheckEatAllFood(food_array, eat_type))
        {
            return false;
        }

        if (GetSelPathBunnyCount() == 1)
        {
            if (!CheckEatAllFood(food_array, GRID_TYPE.MUSHROOM))
            {
                return false;
            }
        }

        if (CheckBunnyOnPathTunnel(food_array, ref pathList))
        {
            return false;
        }

        BUNNY_TYPE type = GetBunnyTypeByEatingType(eat_type);
        if (!CheckPosIsArrived(food_array, pathList[pathList.Count - 1]))
        {
            return false;
        }

        SelectBtnPos beginPos = SelPathBunnyPos[(int)type];

        // NewAStarCheck
        NewAStarPathPair.Clear();
        if (!NewAStar(food_array, beginPos, pathList[pathList.Count - 1], ref aStarPathList, eated, ref pathList, eat_type))
        {
            return false;
        }

        // The bunny is marked routed. If that leaves no bunnies while mushrooms remain, this route
        // is undone.
        SelPathBunnyPos[(int)type] = null;
        if (CheckSelPathBunnyPosIsEmpty() && !CheckEatAllFood(food_array, GRID_TYPE.MUSHROOM))
        {
            SelPathBunnyPos[(int)type] = beginPos;
            aStarPathList.Clear();
            return false;
        }
        // The route's eaten cells become EMPTY so the remaining bunnies may walk over them, and
        // then the whole search recurses for those bunnies.
        foreach (SelectBtnPos pos in pathList)
        {
            if (food_array[pos.Row, pos.Col] == GRID_TYPE.INVALID)
            {
                food_array[pos.Row, pos.Col] = GRID_TYPE.EMPTY;
            }
        }

        if (!SelectPath())
        {
            bool select_result = false;
            if (FindingAndBunnyMoving == true)
            {
                select_result = BunnyTryMove();
            }
            // If the rest cannot be solved, the route's cells go back to INVALID, the bunny is
            // restored and the A* pieces are dropped, and the caller keeps backtracking.
            if (false == select_result)
            {
                foreach (SelectBtnPos pos in pathList)
                {
                    if (food_array[pos.Row, pos.Col] == GRID_TYPE.EMPTY)
                    {
                        food_array[pos.Row, pos.Col] = GRID_TYPE.INVALID;
                    }
                }

                SelPathBunnyPos[(int)type] = beginPos;
                aStarPathList.Clear();

                return false;
            }
        }

        return true;
    }

    private bool FindPath(GRID_TYPE[,] food_array, SelectBtnPos pos, GRID_TYPE eat_type, ref List<SelectBtnPos> pathList, bool eated, ref List<List<SelectBtnPos>> aStarPathList)
    {
        // Tries extending the route from pos in the order up, down, left, right, stopping at the
        // first direction that leads to a full solution.
        if (IsStop)
        {
            return false;
        }
        SelectBtnPos t_pos = new SelectBtnPos(pos.Row - 1, pos.Col);
        if (FindPathByDir(food_array, t_pos, eat_type, ref pathList, eated, ref aStarPathList))
        {
            return true;
        }

        SelectBtnPos b_pos = new SelectBtnPos(pos.Row + 1, pos.Col);
        if (FindPathByDir(food_array, b_pos, eat_type, ref pathList, eated, ref aStarPathList))
        {
            return true;
        }

        SelectBtnPos l_pos = new SelectBtnPos(pos.Row, pos.Col - 1);
        if (FindPathByDir(food_array, l_pos, eat_type, ref pathList, eated, ref aStarPathList))
        {
            return true;
        }

        SelectBtnPos r_pos = new SelectBtnPos(pos.Row, pos.Col + 1);
        if (FindPathByDir(food_array, r_pos, eat_type, ref pathList, eated, ref aStarPathList))
        {
            return true;
        }

        return false;
    }

    private bool AStarPath(GRID_TYPE[,] food_array, SelectBtnPos startPos, SelectBtnPos endPos, ref List<SelectBtnPos> pathList, bool eated, ref List<SelectBtnPos> foodPathList)
    {
        // A* from startPos to endPos through AStarPathSub. On success the chain of parents from
        // the last closed node is reversed and appended to pathList, start first and end last.
        if (IsStop)
        {
            return false;
        }

        List<AStarNode> OpenList = new List<AStarNode>();
        List<AStarNode> CloseList = new List<AStarNode>();
        AStarNode beginNode = new AStarNode();
        beginNode.pos = startPos;
        OpenList.Add(beginNode);
        bool ret = AStarPathSub(food_array, OpenList, CloseList, endPos, eated, ref foodPathList);
        if (ret)
        {
            List<SelectBtnPos> reversePathList = new List<SelectBtnPos>();
            reversePathList.Add(endPos);
            if (CloseList.Count > 0)
            {
                for (AStarNode node = CloseList[CloseList.Count - 1]; node != null; node = node.parent)
                {
                    reversePathList.Add(node.pos);
                }
            }
            reversePathList.Reverse();
            foreach (SelectBtnPos pos in reversePathList)
            {
                pathList.Add(pos);
            }
        }
        return ret;
    }

    private bool AStarCheckIsDeadCycle(GRID_TYPE[,] food_array, ref List<AStarNode> closeList, SelectBtnPos to)
    {
        // Walks back from the last closed node through parents until it meets to. If to is found,
        // the move is refused when to's own parent is the node being expanded, or when to is a
        // tunnel and is the only tunnel on the stretch walked back.
        if (closeList.Count <= 0)
        {
            return false;
        }
        AStarNode node = closeList[closeList.Count - 1];
        List<AStarNode> changeList = new List<AStarNode>();
        while (node != null)
        {
            changeList.Add(node);
            if (SelectBtnPosComparer.Comp.Equals(node.pos, to))
                break;
            node = node.parent;
        }
        if (node != null)
        {
            if (changeList.Count > 0)
            {
                SelectBtnPos firstPos = changeList[0].pos;
                node = node.parent;
                if (node != null && SelectBtnPosComparer.Comp.Equals(firstPos, node.pos))
                {
                    return true;
                }

                if (food_array[to.Row, to.Col] == GRID_TYPE.TUNNEL)
                {
                    int count = 0;
                    foreach (AStarNode item in changeList)
                    {
                        if (food_array[item.pos.Row, item.pos.Col] == GRID_TYPE.TUNNEL)
                        {
                            count++;
                        }
                    }
                    if (count == 1)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private bool AStarCheckIsBunny(SelectBtnPos to)
    {
        // True when a bunny not yet routed stands on to; routed bunnies are null and are ignored.
        foreach (SelectBtnPos pos in SelPathBunnyPos)
        {
            if (null == pos)
            {
                continue;
            }
            if (SelectBtnPosComparer.Comp.Equals(pos, to))
            {
                return true;
            }
        }
        return false;
    }

    bool WhenAstarPathTailIsTunnelInvalid(GRID_TYPE[,] food_array, ref List<SelectBtnPos> foodPathList, SelectBtnPos tailNode, ref List<SelectBtnPos> pathList, ref List<List<SelectBtnPos>> pathListList)
    {
        // Applies only when tailNode is a tunnel. It looks for the most recent tunnel first in
        // pathList, then in the stored A* pieces from the newest, then in the food route. It
        // reports true, meaning refuse, when that tunnel is tailNode and at least one non-tunnel
        // cell follows it there. Once a tunnel is found in one list, the later lists are not
        // checked.
        if (food_array[tailNode.Row, tailNode.Col] == GRID_TYPE.TUNNEL)
        {
            int nonTunelCnt = 0;
            SelectBtnPos tailTunnel = GetFirstTunnelFromTail(ref pathList, ref nonTunelCnt);
            if (null != tailTunnel)
            {
                if (SelectBtnPosComparer.Comp.Equals(tailNode, tailTunnel))
                {
                    if (nonTunelCnt > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }

            for (int i = pathListList.Count - 1; i >= 0; i--)
            {
                List<SelectBtnPos> lastList = pathListList[i];
                tailTunnel = GetFirstTunnelFromTail(ref lastList, ref nonTunelCnt);
                if (null != tailTunnel)
                {
                    if (SelectBtnPosComparer.Comp.Equals(tailNode, tailTunnel))
                    {
                        if (nonTunelCnt > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }

            tailTunnel = GetFirstTunnelFromTail(ref foodPathList, ref nonTunelCnt);
            if (null != tailTunnel)
            {
                if (SelectBtnPosComparer.Comp.Equals(tailNode, tailTunnel))
                {
                    if (nonTunelCnt > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
        return false;
    }

    private bool IsFood(GRID_TYPE type)
    {
        // The four plain foods and mushrooms.
        switch (type)
        {
            case GRID_TYPE.CARROT:
            case GRID_TYPE.LETTUCE:
            case GRID_TYPE.SQUASH:
            case GRID_TYPE.FLOWER:
            case GRID_TYPE.MUSHROOM:
                return true;
            default:
                return false;
        }
    }

    private bool AStarPathSubCheckPass(GRID_TYPE[,] food_array, SelectBtnPos from, SelectBtnPos to, SelectBtnPos endPos, ref List<AStarNode> closeList, bool eated, ref List<SelectBtnPos> foodPathList)
    {
        // Step test for the older A*: the target must be on the board and free of waiting bunnies,
        // and a bunny that has eaten may not use EMPTY cells.
        if (SelBtnPosValid(to) && !AStarCheckIsBunny(to))
        {
            if (eated && GRID_TYPE.EMPTY == food_array[to.Row, to.Col])
            {
                return false;
            }
            // For any step that is not from one tunnel cell to another, fences apply. A non-tunnel
            // target equal to endPos is accepted whatever it holds, and EMPTY or tunnel targets
            // are accepted unless the step would loop.
            if (!(food_array[from.Row, from.Col] == GRID_TYPE.TUNNEL && food_array[to.Row, to.Col] == GRID_TYPE.TUNNEL))
            {

                if (CheckAllPass(from, to))
                {
                    if ((food_array[to.Row, to.Col] != GRID_TYPE.TUNNEL) && SelectBtnPosComparer.Comp.Equals(to, endPos))
                    {
                        return true;
                    }
                    if (food_array[to.Row, to.Col] == GRID_TYPE.EMPTY || food_array[to.Row, to.Col] == GRID_TYPE.TUNNEL)
                    {
                        if (AStarCheckIsDeadCycle(food_array, ref closeList, to))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            else
            {
                // Between two tunnel cells, the step to the paired exit is always allowed
                // regardless of fences. A step to any other neighbouring tunnel needs the fences
                // and the loop test.
                SelectBtnPos other = TunnelPos[from];
                if (SelectBtnPosComparer.Comp.Equals(other, to))
                {
                    return true;
                }

                if (CheckAllPass(from, to))
                {
                    if (AStarCheckIsDeadCycle(food_array, ref closeList, to))
                    {
                        return false;
                    }
                    return true;
                }
            }
        }
        return false;
    }

    private float SelectBtnPosDis(SelectBtnPos start, SelectBtnPos to)
    {
        // Straight-line distance used as the A* estimate. From (0,0) to (3,4) it is 5, while the
        // real cost with four-way steps is at least 7.
        return Mathf.Sqrt(Mathf.Pow(start.Col - to.Col, 2) + Mathf.Pow(start.Row - to.Row, 2));
    }

    private bool AStarCheckAndAddOpenList(GRID_TYPE[,] food_array, SelectBtnPos newPos, ref List<AStarNode> openList, ref List<AStarNode> closeList, AStarNode curNode, SelectBtnPos endPos, bool eated, ref List<SelectBtnPos> foodPathList)
    {
        // A closed cell is reconsidered only when it is a tunnel that was not closed from this
        // same node, so a tunnel can be reached again from its other side.
        AStarNode inClose = closeList.Find(node => SelectBtnPosComparer.Comp.Equals(node.pos, newPos));

        if (null != inClose)
        {
            if (food_array[newPos.Row, newPos.Col] != GRID_TYPE.TUNNEL)
            {
                return false;
            }
            // tunnel0 tunnel1
            // tunnel0没有被加入到closelist而tunnel1被加入够造成
            if (null != inClose.parent && SelectBtnPosComparer.Comp.Equals(inClose.parent.pos, curNode.pos))
            {
                return false;
            }
        }
        SelectBtnPos parentPos = curNode.pos;
        if (AStarPathSubCheckPass(food_array, parentPos, newPos, endPos, ref closeList, eated, ref foodPathList))
        {
            // Reaching endPos ends the search at once, except that a tunnel end counts only when
            // the step comes from its partner; otherwise that cell is queued like any other.
            if (SelectBtnPosComparer.Comp.Equals(newPos, endPos))
            {
                if (food_array[newPos.Row, newPos.Col] != GRID_TYPE.TUNNEL)
                {
                    return true;
                }
                else if (SelectBtnPosComparer.Comp.Equals(parentPos, TunnelPos[newPos]))
                {
                    return true;
                }
            }

            // Every step costs 1. An open cell keeps whichever parent gives the lower G, and F = G
            // + H orders the open list.
            AStarNode inOpen = openList.Find(node => SelectBtnPosComparer.Comp.Equals(node.pos, newPos));
            if (null != inOpen)
            {
                float newG = curNode.G + 1; // 参看AStarPathSub 每次搜索都是新的节点 + 1
                if (newG < inOpen.G)
                {
                    inOpen.G = newG;
                    inOpen.F = inOpen.G + inOpen.H;
                    inOpen.parent = curNode;
                }
            }
            else
            {
                AStarNode newNode = new AStarNode();
                newNode.pos = newPos;
                newNode.G = curNode.G + 1; // 参看AStarPathSub 每次搜索都是新的节点 + 1
                newNode.H = SelectBtnPosDis(endPos, newPos);
                newNode.F = newNode.G + newNode.H;
                newNode.parent = curNode;
                openList.Add(newNode);
            }
        }
        return false;
    }

    private bool AStarPathSub(GRID_TYPE[,] food_array, List<AStarNode> openList, List<AStarNode> closeList, SelectBtnPos endPos, bool eated, ref List<SelectBtnPos> foodPathList)
    {
        if (IsStop)
        {
            return false;
        }

        // Picks the open node with the lowest F whose step from its parent still passes the check;
        // if none is left, the search has failed. The chosen node is closed and expanded, and the
        // method calls itself for the next node, so a deep search uses one stack frame per
        // expansion.
        int minIdx = -1;
        float minF = float.MaxValue;
        for (int i = 0; i < openList.Count; ++i)
        {
            if (openList[i].F < minF)
            {
                if (null == openList[i].parent
                    || AStarPathSubCheckPass(food_array, openList[i].parent.pos, openList[i].pos, endPos, ref closeList, eated, ref foodPathList))
                {
                    minF = openList[i].F;
                    minIdx = i;
                }
            }
        }
        if (minIdx == -1)
        {
            return false;
        }
        AStarNode node = openList[minIdx];
        closeList.Add(node);
        openList.RemoveAt(minIdx);
        SelectBtnPos pos = node.pos;
        // A tunnel entered from outside, or from a tunnel other than its partner, expands only to
        // its partner, which models the jump. Other cells expand to their four neighbours.
        if (!(food_array[pos.Row, pos.Col] == GRID_TYPE.TUNNEL && node.parent != null
                && (food_array[node.parent.pos.Row, node.parent.pos.Col] != GRID_TYPE.TUNNEL
                    || !SelectBtnPosComparer.Comp.Equals(TunnelPos[pos], node.parent.pos))))
        {

            SelectBtnPos up_pos = new SelectBtnPos(pos.Row - 1, pos.Col);
            if (AStarCheckAndAddOpenList(food_array, up_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList))
            {
                return true;
            }

            SelectBtnPos down_pos = new SelectBtnPos(pos.Row + 1, pos.Col);
            if (AStarCheckAndAddOpenList(food_array, down_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList))
            {
                return true;
            }

            SelectBtnPos left_pos = new SelectBtnPos(pos.Row, pos.Col - 1);
            if (AStarCheckAndAddOpenList(food_array, left_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList))
            {
                return true;
            }

            SelectBtnPos right_pos = new SelectBtnPos(pos.Row, pos.Col + 1);
            if (AStarCheckAndAddOpenList(food_array, right_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList))
            {
                return true;
            }
        }
        else
        {
            SelectBtnPos other_pos = TunnelPos[pos];
            if (AStarCheckAndAddOpenList(food_array, other_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList))
            {
                return true;
            }
        }
        return AStarPathSub(food_array, openList, closeList, endPos, eated, ref foodPathList);
    }
    #endregion

    private BUNNY_TYPE GetBunnyTypeByEatingType(GRID_TYPE type)
    {
        // Maps a plain food to a bunny type by adding its offset from EATING_TYPE_CARROT to
        // BUNNY_TYPE_CARROT. Anything else gives BUNNY_TYPE_INVALID.
        switch (type)
        {
            case GRID_TYPE.CARROT:
            case GRID_TYPE.LETTUCE:
            case GRID_TYPE.SQUASH:
            case GRID_TYPE.FLOWER:
                return BUNNY_TYPE.BUNNY_TYPE_CARROT + (int)type - (int)EATING_TYPE.EATING_TYPE_CARROT;
            default:
                return BUNNY_TYPE.BUNNY_TYPE_INVALID;
        }
    }

    /// <summary>
    /// Note number for the path-draw sound. As a static it is shared by all panels; it stays
    /// between 9 and 24 and is reset to 9 when a bunny is picked.
    /// </summary>
    static int pathDrawNoteIndex = 9;
    private void PlayPathDrawNote(bool inc)
    {
        // Plays the current note, then moves up or down by one with wrap-around: up from 24 goes
        // to 9, and down from 9 goes to 24. The number is written with two digits, so note 9 plays
        // clip 09.
        SoundManager.PlaySFX(string.Format("hud_PathDraw_Note_{0:D2}", pathDrawNoteIndex), false, 0);
        if (inc)
        {
            pathDrawNoteIndex++;
            if (pathDrawNoteIndex > 24)
            {
                pathDrawNoteIndex = 9;
            }
        }
        else
        {
            pathDrawNoteIndex--;
            if (pathDrawNoteIndex < 9)
            {
                pathDrawNoteIndex = 24;
            }
        }
    }

    private SelectBtnPos GetNextPos(SelectBtnPos startPos, SelectBtnPos endPos)
    {
        // One-cell step from startPos toward endPos along a shared row or column. Returns null
        // when they share neither, and startPos itself when they are equal. From (2,1) toward
        // (2,4) it gives (2,2).
        if (startPos.Row != endPos.Row && startPos.Col != endPos.Col)
        {
            return null;
        }
        SelectBtnPos nextPos = new SelectBtnPos();
        if (startPos.Row == endPos.Row && startPos.Col == endPos.Col)
        {
            nextPos.Col = startPos.Col;
            nextPos.Row = startPos.Row;
            return startPos;
        }
        if (startPos.Row == endPos.Row)
        {
            if (startPos.Col < endPos.Col)
            {
                nextPos.Col = startPos.Col + 1;
                nextPos.Row = startPos.Row;
                return nextPos;
            }
            else
            {
                nextPos.Col = startPos.Col - 1;
                nextPos.Row = startPos.Row;
                return nextPos;
            }
        }
        if (startPos.Row < endPos.Row)
        {
            nextPos.Row = startPos.Row + 1;
            nextPos.Col = startPos.Col;
            return nextPos;
        }
        nextPos.Row = startPos.Row - 1;
        nextPos.Col = startPos.Col;
        return nextPos;
    }

    private void OnSelectEating(GameObject selObj, ref List<GameObject> selObjList, ref List<GameObject> pathObjList, BUNNY_TYPE bunnyType)
    {
        // Adds selObj to a route. Already-selected cells are ignored, an Eating is told which
        // bunny selected it, and OnAddNewPos updates the drawn segments.
        if (selObjList.Contains(selObj))
        {
            return;
        }
        Eating eat = selObj.GetComponent<Eating>();
        if (eat != null)
        {
            eat.OnSelectEating(bunnyType);
        }

        selObjList.Add(selObj);
        OnAddNewPos(selObj, ref selObjList, ref pathObjList, bunnyType);
    }

    public void Recover()
    {
        // Clears the player's drag and tells LevelSelectPanel the path count is 0. Does nothing
        // while a bunny moves.
        if (IsMoving)
        {
            return;
        }
        CurSelObjList.Clear();
        IsMoving = false;
        CurBunnyType = BUNNY_TYPE.BUNNY_TYPE_INVALID;
        foreach (GameObject item in CurPathObjList)
        {
            Destroy(item);
        }
        CurPathObjList.Clear();
        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(0);
    }

    private List<SelectBtnPos> GetPathPointList(SelectBtnPos startPos, SelectBtnPos endPos)
    {
        // Splits a jump from startPos to endPos into straight legs. Along a row or column it is
        // just endPos. Otherwise a corner comes first: (2,1) to (4,3) goes through (2,3), across
        // then down, while (2,3) to (4,1) goes through (4,3), down then across.
        List<SelectBtnPos> ret = new List<SelectBtnPos>();
        if (startPos.Col == endPos.Col || startPos.Row == endPos.Row)
        {
            ret.Add(endPos);
        }
        else
        {
            if (startPos.Col < endPos.Col)
            {
                ret.Add(new SelectBtnPos(startPos.Row, endPos.Col));
            }
            else
            {
                ret.Add(new SelectBtnPos(endPos.Row, startPos.Col));
            }
            ret.Add(endPos);
        }
        return ret;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Runs only while a press is held, no bunny is moving, and a bunny has been chosen.
        if (eventData.pointerPress == null)
        {
            return;
        }
        if (IsMoving)
        {
            return;
        }

        GameObject selObj = eventData.pointerEnter;
        if (selObj == null || CurBunnyType == BUNNY_TYPE.BUNNY_TYPE_INVALID)
        {
            return;
        }
        if (CurSelObjList.Count == 0)
        {
            ResetSelObj();
        }
        SelectBtnPos pos = selObj.GetComponent<SelectButton>().Pos;
        SelectBtnPos lastPos = CurSelObjList[CurSelObjList.Count - 1].GetComponent<SelectButton>().Pos;

        // The pointer may skip cells, so the route grows one cell at a time along each leg. A
        // failed check ends the update and keeps whatever has been added so far.
        List<SelectBtnPos> pointPosList = GetPathPointList(lastPos, pos);
        foreach (SelectBtnPos point in pointPosList)
        {
            pos = point;
            lastPos = CurSelObjList[CurSelObjList.Count - 1].GetComponent<SelectButton>().Pos;
            SelectBtnPos nextPos = null;
            while (nextPos == null || (nextPos.Col != pos.Col || nextPos.Row != pos.Row))
            {
                if (nextPos == null)
                {
                    nextPos = new SelectBtnPos();
                    nextPos.Row = lastPos.Row;
                    nextPos.Col = lastPos.Col;
                }
                nextPos = GetNextPos(nextPos, pos);
                if (nextPos == null)
                {
                    return;
                }
                if (!CheckPos(nextPos))
                {
                    return;
                }
                selObj = GetObjFromPos(nextPos);
                if (selObj == null)
                {
                    return;
                }
                bool isAlreadySel = CurSelObjList.Contains(selObj);
                // A cell that is neither an Eating-tagged cell nor the already-selected bunny ends
                // this leg; the next leg, if any, is still tried.
                if (!(selObj.tag == GRID_OBJ_TAG_EATING || (selObj.tag == GRID_OBJ_TAG_BUNNY && isAlreadySel)))
                {
                    break;
                }
                SelectBtnPos lastSelPos = CurSelObjList[CurSelObjList.Count - 1].GetComponent<SelectButton>().Pos;
                // The step is judged against the player's fence grid, not the solver's.
                if (!CheckPass(Fences, lastSelPos, nextPos))
                {
                    return;
                }

                EATING_TYPE selObjEatType = EATING_TYPE.EATING_TYPE_INVALID;
                if (null != selObj.GetComponent<Eating>())
                {
                    selObjEatType = selObj.GetComponent<Eating>().Type;
                }

                if (!isAlreadySel)
                {
                    // Once the route reaches a hole, no new cell can be added.
                    if (GetPreSelEatingType() == EATING_TYPE.EATING_TYPE_HOLE)
                    {
                        return;
                    }
                    switch (selObjEatType)
                    {
                        case (EATING_TYPE.EATING_TYPE_INVALID):
                        {
                            return;
                        }
                        case (EATING_TYPE.EATING_TYPE_CARROT):
                        case (EATING_TYPE.EATING_TYPE_LETTUCE):
                        case (EATING_TYPE.EATING_TYPE_SQUASH):
                        case (EATING_TYPE.EATING_TYPE_FLOWER):
                            {
                                // Plain food must match the bunny; the cast compares EATING_TYPE
                                // with BUNNY_TYPE by number.
                                if (selObjEatType == (EATING_TYPE)CurBunnyType)
                                {
                                    PlayPathDrawNote(true);
                                    OnSelectEating(selObj, ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_MUSHROOM):
                            {
                                PlayPathDrawNote(true);
                                OnSelectEating(selObj, ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_EMPTY):
                            {
                                // An empty cell may be crossed only while the route holds nothing
                                // but empty cells, and only by a bunny that has not eaten.
                                if (OnlySelEmpty() && !CurSelObjList[0].GetComponent<Bunny>().Eated)
                                {
                                    OnSelectEating(selObj, ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_HOLE):
                            {
                                // Entering a hole plays the solution sound when every cell of this
                                // bunny's food is already on the route.
                                if (CheckIsRightSolution(CurBunnyType))
                                {
                                    SoundManager.PlaySFX("hud_LevelSolutionFound_01", false, 0);
                                }
                                OnSelectEating(selObj, ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                            }
                            break;
                    }
                }
                else
                {
                    // Dragging back onto a route cell one to three positions back undoes the cells
                    // after it. With [bunny, a, b, c], entering a gives count 3 and removes b and
                    // c. Entering a cell further back, with count above 4, does nothing.
                    int count = CurSelObjList.Count - CurSelObjList.IndexOf(selObj);
                    if (count <= 4 && count > 1)
                    {
                        RemoveSelObj(count - 1, ref CurSelObjList, ref CurPathObjList, CurBunnyType);
                    }
                }
            }
        }
    }

    private void DestroyTailPath(ref List<GameObject> pathObjList)
    {
        // Removes and destroys the last path object of the given list, then reports
        // CurPathObjList.Count to LevelSelectPanel, whichever list was passed.
        if (pathObjList.Count == 0)
        {
            return;
        }
        GameObject path = pathObjList[pathObjList.Count - 1];
        pathObjList.RemoveAt(pathObjList.Count - 1);
        Destroy(path);
        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);
    }


    private void RemoveSelObj(int count, ref List<GameObject> selObjList, ref List<GameObject> pathObjList, BUNNY_TYPE bunnyType)
    {
        // A falling note plays once when the last cell is food or a mushroom, however many cells
        // are removed.
        if (0 < selObjList.Count)
        {
            Eating eat = selObjList[selObjList.Count - 1].GetComponent<Eating>();
            if (eat != null)
            {
                switch (eat.Type)
                {
                    case (EATING_TYPE.EATING_TYPE_CARROT):
                    case (EATING_TYPE.EATING_TYPE_LETTUCE):
                    case (EATING_TYPE.EATING_TYPE_SQUASH):
                    case (EATING_TYPE.EATING_TYPE_FLOWER):
                    case (EATING_TYPE.EATING_TYPE_MUSHROOM):
                        {
                            PlayPathDrawNote(false);
                        }
                        break;
                }
            }
        }

        // Each pass removes the last cell, but never the bunny at index 0. When the previous cell
        // is where the last segment starts, that segment would be empty: it is destroyed unless it
        // is the only one, in which case it is hidden and kept for the next step. Otherwise the
        // segment is shortened to end at the previous cell.
        while (count > 0)
        {
            GameObject obj = (selObjList[selObjList.Count - 1]);
            SelectBtnPos objPos = obj.GetComponent<SelectButton>().Pos;
            SelectBtnPos prePos = null;
            if (selObjList.Count > 1)
            {
                prePos = selObjList[selObjList.Count - 2].GetComponent<SelectButton>().Pos;
            }

            GameObject endPath = pathObjList[pathObjList.Count - 1];
            SelectBtnPos endPos = endPath.GetComponent<SelPath>().Pos;
            SelectBtnPos endEndPos = endPath.GetComponent<SelPath>().EndPos;

            if (prePos != null)
            {
                if (selObjList.Count > 1)
                {
                    obj.SendMessage("OnUnSelectEating", bunnyType);
                    selObjList.RemoveAt(selObjList.Count - 1);
                }

                if (prePos.Row == endPos.Row && prePos.Col == endPos.Col)
                {
                    if (pathObjList.Count > 1)
                    {
                        DestroyTailPath(ref pathObjList);
                    }
                    else
                    {
                        endPath.GetComponent<SelPath>().EndPos = prePos;
                        endPath.gameObject.SetActive(false);
                        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(0);
                    }
                }
                else
                {
                    pathObjList[pathObjList.Count - 1].GetComponent<SelPath>().EndPos = prePos;
                }
            }
            count--;
        }
    }

    private bool OnlySelEmpty()
    {
        // True when every Eating-tagged cell on the route is EATING_TYPE_EMPTY; the bunny has a
        // different tag and is ignored.
        foreach (var item in CurSelObjList)
        {
            if (item.tag == GRID_OBJ_TAG_EATING)
            {
                if (item.GetComponent<Eating>().Type != EATING_TYPE.EATING_TYPE_EMPTY)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void OnPathChangeDir(GameObject selObj, ref List<GameObject> selObjList, ref List<GameObject> pathObjList, BUNNY_TYPE bunnyType)
    {
        // On a turn, a new path object starts at the corner cell, which is the second-to-last
        // selection, and OnAddNewPos runs again so the new object takes the step.
        GameObject preObj = selObjList[selObjList.Count - 2];
        GameObject newPath = GameObject.Instantiate(Path, PathTrans);
        newPath.transform.localPosition = preObj.transform.localPosition;
        newPath.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        SelectButton button = preObj.GetComponent<SelectButton>();
        newPath.GetComponent<SelPath>().InitPath(button.Pos, cell_width, cell_height, bunnyType);
        pathObjList.Add(newPath);
        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);

        OnAddNewPos(selObj, ref selObjList, ref pathObjList, bunnyType);
    }

    private void OnAddNewPos(GameObject selObj, ref List<GameObject> selObjList, ref List<GameObject> pathObjList, BUNNY_TYPE bunnyType)
    {
        // Compares the last two selections to find the step's direction. If the current segment
        // already runs that way, or has no direction yet, it is extended and shown if hidden.
        // Otherwise a hidden empty segment is dropped and a new segment is begun through
        // OnPathChangeDir.
        if (selObjList.Count < 2)
        {
            return;
        }
        SelectBtnPos preObjPos = selObjList[selObjList.Count - 2].GetComponent<SelectButton>().Pos;
        SelectBtnPos objPos = selObjList[selObjList.Count - 1].GetComponent<SelectButton>().Pos;
        SelPath curPath = pathObjList[pathObjList.Count - 1].GetComponent<SelPath>();

        if (preObjPos.Row == objPos.Row)
        {
            if (preObjPos.Col < objPos.Col)
            {
                if (curPath.Dir == DIR_TYPE.DIR_RIGHT || curPath.Dir == DIR_TYPE.DIR_INVALID)
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        curPath.gameObject.SetActive(true);
                        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);
                    }
                    curPath.Dir = DIR_TYPE.DIR_RIGHT;
                    curPath.EndPos = objPos;
                }
                else
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        DestroyTailPath(ref pathObjList);
                    }
                    OnPathChangeDir(selObj, ref selObjList, ref pathObjList, bunnyType);
                }
                return;
            }
            else if (preObjPos.Col > objPos.Col)
            {
                if (curPath.Dir == DIR_TYPE.DIR_LEFT || curPath.Dir == DIR_TYPE.DIR_INVALID)
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        curPath.gameObject.SetActive(true);
                        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);
                    }
                    curPath.Dir = DIR_TYPE.DIR_LEFT;
                    curPath.EndPos = objPos;
                }
                else
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        DestroyTailPath(ref pathObjList);
                    }
                    OnPathChangeDir(selObj, ref selObjList, ref pathObjList, bunnyType);
                }
                return;
            }
        }
        else if (preObjPos.Col == objPos.Col)
        {
            if (preObjPos.Row < objPos.Row)
            {
                if (curPath.Dir == DIR_TYPE.DIR_BOTTOM || curPath.Dir == DIR_TYPE.DIR_INVALID)
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);
                        curPath.gameObject.SetActive(true);
                    }
                    curPath.Dir = DIR_TYPE.DIR_BOTTOM;
                    curPath.EndPos = objPos;
                }
                else
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        DestroyTailPath(ref pathObjList);
                    }
                    OnPathChangeDir(selObj, ref selObjList, ref pathObjList, bunnyType);
                }
                return;
            }
            else if (preObjPos.Row > objPos.Row)
            {
                if (curPath.Dir == DIR_TYPE.DIR_TOP || curPath.Dir == DIR_TYPE.DIR_INVALID)
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        curPath.gameObject.SetActive(true);
                        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(CurPathObjList.Count);
                    }
                    curPath.Dir = DIR_TYPE.DIR_TOP;
                    curPath.EndPos = objPos;
                }
                else
                {
                    if (curPath.gameObject.activeSelf == false)
                    {
                        DestroyTailPath(ref pathObjList);
                    }
                    OnPathChangeDir(selObj, ref selObjList, ref pathObjList, bunnyType);
                }
                return;
            }
        }
        else
        {
            // Cells that share neither row nor column with the previous cell are taken back off
            // the selection.
            selObjList.Remove(selObj);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (IsMoving)
        {
            return;
        }
        // Releasing with only the bunny selected sends TellFood to it and clears the drag.
        if (CurSelObjList.Count == 1)
        {
            CurSelObjList[0].SendMessage("TellFood");
            CurSelObjList.Clear();
            foreach (GameObject item in CurPathObjList)
            {
                Destroy(item);
            }
            CurPathObjList.Clear();
            CurBunnyType = BUNNY_TYPE.BUNNY_TYPE_INVALID;
        }

        if (CurSelObjList.Count <= 1)
        {
            return;
        }
        // A route ending on a hole starts the move; a route ending anywhere else stays drawn.
        Eating eating = CurSelObjList[CurSelObjList.Count - 1].GetComponent<Eating>();
        if (eating)
        {
            if (eating.Type == EATING_TYPE.EATING_TYPE_HOLE)
            {
                BunnyStartMove();
            }
        }
    }

    private Coroutine BunnyStartMove()
    {
        // Hands the current route and HoleList to the bunny at the route's head and marks the
        // level as played. The returned coroutine lets BunnyMoveByHintsCoroutine wait for the
        // move.
        DestroyAllHintsPath();
        BunnyObj = CurSelObjList[0];
        var coroutine = BunnyObj.GetComponent<Bunny>().StartMove(this, CurSelObjList, CurPathObjList, HoleList);
        transform.parent.GetComponent<LevelSelectPanel>().IsPlayed = true;
        transform.parent.GetComponent<LevelSelectPanel>().OnPathCountChange(0);
        IsMoving = true;

        return coroutine;
    }

    public void DestroyAllHintsPath()
    {
        // Destroys the hint path objects; HintsSelObjList is left unchanged.
        foreach (GameObject obj in HintsPathObjList)
        {
            Destroy(obj);
        }
        HintsPathObjList.Clear();
    }

    #region IDragHandler

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    #endregion

    #region get obj

    private GameObject GetObjFromPos(SelectBtnPos pos)
    {
        // Same lookup as GetGridObj, but taking a SelectBtnPos.
        for (int i = (int)GRIDLAYER_INDEX.BUNNY; i >= (int)GRIDLAYER_INDEX.EMPTY; i--)
        {
            if (ObjGrid[pos.Row, pos.Col, i] != null)
            {
                return ObjGrid[pos.Row, pos.Col, i];
            }
        }
        return null;
    }

    public void BunnyChangePos(SelectBtnPos oldPos, SelectBtnPos newPos)
    {
        // Moves the bunny reference from oldPos to newPos in ObjGrid and empties oldPos. Anything
        // already in newPos's bunny slot is replaced.
        ObjGrid[newPos.Row, newPos.Col, (int)GRIDLAYER_INDEX.BUNNY] = ObjGrid[oldPos.Row, oldPos.Col, (int)GRIDLAYER_INDEX.BUNNY];
        ObjGrid[oldPos.Row, oldPos.Col, (int)GRIDLAYER_INDEX.BUNNY] = null;
    }

    #endregion

    public bool CheckIsRightSolution(BUNNY_TYPE type)
    {
        // True when every board cell whose Eating type equals type by number is already on the
        // drag route, so this bunny's food would all be eaten.
        for (int i = 0; i < map_xml_data_.height; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                GameObject obj = ObjGrid[i, j, (int)GRIDLAYER_INDEX.GRIDOBJ];
                if (!CurSelObjList.Contains(obj) && obj != null && obj.GetComponent<Eating>() && (int)obj.GetComponent<Eating>().Type == (int)type)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 检测是否有剩余的食物 还检测了是否吃下的是蘑菇 有蘑菇剩余也可以判断对错
    /// </summary>
    public void CheckIsWin(BUNNY_TYPE type)
    {
        // Invoke cannot pass arguments, so the bunny type is stored in CheckWinBunnyType for the
        // check that runs 0.5 s later.
        CheckWinBunnyType = type;
        Invoke("CheckIsWin_", 0.5f);
    }

    BUNNY_TYPE CheckWinBunnyType = BUNNY_TYPE.BUNNY_TYPE_INVALID;
    private void CheckIsWin_()
    {
        // While any bunny is still on the board, the level fails only when three or more cells of
        // this bunny's food are left. Otherwise the method returns and waits for later moves.
        BUNNY_TYPE type = CheckWinBunnyType;
        bool haveBunny = false;
        for (int i = 0; i < map_xml_data_.height && !haveBunny; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                if (ObjGrid[i, j, (int)GRIDLAYER_INDEX.BUNNY] != null)
                {
                    haveBunny = true;
                    break;
                }
            }
        }

        int count = 0;
        if (haveBunny)
        {
            for (int i = 0; i < map_xml_data_.height; ++i)
            {
                for (int j = 0; j < map_xml_data_.width; ++j)
                {
                    GameObject obj = ObjGrid[i, j, (int)GRIDLAYER_INDEX.GRIDOBJ];
                    if (obj != null && obj.GetComponent<Eating>() && (int)obj.GetComponent<Eating>().Type == (int)type)
                    {
                        count++;
                    }
                }
            }
            if (count >= 3)
            {
                OnFailed();
            }
            return;
        }

        // With no bunnies left, every remaining food or mushroom counts against the player: none
        // left gives 3 stars, 2 left gives 1 star, and 3 or more fails.
        for (int i = 0; i < map_xml_data_.height && !haveBunny; ++i)
        {
            for (int j = 0; j < map_xml_data_.width; ++j)
            {
                GameObject obj = ObjGrid[i, j, (int)GRIDLAYER_INDEX.GRIDOBJ];
                if (obj != null && obj.GetComponent<Eating>())
                {
                    switch (obj.GetComponent<Eating>().Type)
                    {
                        case (EATING_TYPE.EATING_TYPE_INVALID):
                            {
                                continue;
                            }
                        case (EATING_TYPE.EATING_TYPE_CARROT):
                        case (EATING_TYPE.EATING_TYPE_LETTUCE):
                        case (EATING_TYPE.EATING_TYPE_SQUASH):
                        case (EATING_TYPE.EATING_TYPE_FLOWER):
                        case (EATING_TYPE.EATING_TYPE_MUSHROOM):
                            {
                                count++;
                            }
                            break;
                        case (EATING_TYPE.EATING_TYPE_EMPTY):
                        case (EATING_TYPE.EATING_TYPE_HOLE):
                            {
                                continue;
                            }
                    }
                }
            }
        }
        if (count >= 3)
        {
            OnFailed();
            return;
        }
        int star = 3 - count;
        OnWin(star);
    }

    public void OnWin(int star)
    {
        if (hasHelper)
        {
            gameObject.SendMessage("StopTutorial");
        }
        // The stored star count only ever rises; GetLevelStar's -1 default means the level was
        // never played.
        int curStar = GameControler.GetLevelStar(package_, level_no_, -1);
        if (star > curStar)
        {
            GameControler.SetLevelStar(package_, level_no_, star);
        }

        // Progress moves on only when this package and level equal GameControler's FinishPackage
        // and FinishLevel. Package 0 has 25 levels and the others have 75; past the last one, the
        // next package opens at level 1, so winning level 25 of package 0 sets package 1, level 1.
        if (GameControler.Instance.FinishPackage == package_)
        {
            int curPackageCurLevel = GameControler.Instance.FinishLevel;
            if (curPackageCurLevel == level_no_)
            {
                curPackageCurLevel++;
                if(package_ == 0 && curPackageCurLevel > 25)
                {
                    curPackageCurLevel = 1;
                    GameControler.Instance.FinishPackage = package_ + 1;
                }
                if(package_ != 0 && curPackageCurLevel > 75)
                {
                    curPackageCurLevel = 1;
                    GameControler.Instance.FinishPackage = package_ + 1;
                }
                GameControler.Instance.FinishLevel = curPackageCurLevel;
            }
        }
        transform.parent.GetComponent<LevelSelectPanel>().ShowFinishPanel(star, package_, level_no_);
        GameControler.Instance.ShowInterstitial();
    }

    public void OnFailed()
    {
        if (hasHelper)
        {
            gameObject.SendMessage("StopTutorial");
        }
        // A level never played before is stored with 0 stars, so a failure still marks it as
        // attempted. A life is taken on every failure.
        if (GameControler.GetLevelStar(package_, level_no_, -1) < 0)
        {
            GameControler.SetLevelStar(package_, level_no_, 0);
        }
        GameControler.Instance.LifeCount = GameControler.Instance.LifeCount - 1;

        transform.parent.GetComponent<LevelSelectPanel>().ShowFailedPanel(package_, level_no_);
        GameControler.Instance.ShowInterstitial();
    }

    #region 寻找路线原始路线算法
    /// <summary>
    /// Start and end pairs that NewAStar is already working on, so its recursion through tunnels
    /// cannot ask the same question again. Callers clear it before each top-level NewAStar.
    /// </summary>
    private HashSet<AStarPathSeg> NewAStarPathPair = new HashSet<AStarPathSeg>(AStarPathSegComparer.Comp);
    private bool NewAStar(GRID_TYPE[,] food_array, SelectBtnPos startPos, SelectBtnPos endPos, ref List<List<SelectBtnPos>> pathListList, bool eated, ref List<SelectBtnPos> foodPathList, GRID_TYPE eatType)
    {
        // Finds a walk from startPos to endPos and adds its pieces to pathListList, the leg
        // nearest endPos first. A direct A* walk is tried first. Otherwise each tunnel pair is
        // tried as a shortcut, skipping pairs that start at startPos or end at endPos: a walk from
        // pair.Key to endPos, then a recursive walk from startPos to pair.Value, the partner of
        // pair.Key.
        AStarPathSeg seg = new AStarPathSeg(startPos, endPos);
        if (NewAStarPathPair.Contains(seg))
        {
            return false;
        }

        List<SelectBtnPos> path = new List<SelectBtnPos>();
        if (NewAStarPath(food_array, startPos, endPos, ref path, eated, ref foodPathList, eatType, ref pathListList))
        {
            pathListList.Add(path);
            return true;
        }
        if (!NewAStarPathPair.Contains(seg))
        {
            NewAStarPathPair.Add(seg);
        }
        foreach (var pair in TunnelPos)
        {
            if (SelectBtnPosComparer.Comp.Equals(startPos, pair.Key) || SelectBtnPosComparer.Comp.Equals(endPos, pair.Value))
            {
                continue;
            }
            path = new List<SelectBtnPos>();
            if (NewAStarPath(food_array, pair.Key, endPos, ref path, eated, ref foodPathList, eatType, ref pathListList))
            {
                pathListList.Add(path);

                if (NewAStar(food_array, startPos, pair.Value, ref pathListList, eated, ref foodPathList, eatType))
                {
                    return true;
                }

                // When the bunny cannot reach a shortcut's entrance, that shortcut's piece is
                // dropped and the next pair is tried.
                pathListList.RemoveAt(pathListList.Count - 1);
            }
        }
        // The pair is forgotten on failure so other branches may try it again.
        NewAStarPathPair.Remove(seg);
        return false;
    }

    bool NewAStarPath(GRID_TYPE[,] food_array, SelectBtnPos startPos, SelectBtnPos endPos, ref List<SelectBtnPos> pathList, bool eated, ref List<SelectBtnPos> foodPathList, GRID_TYPE eatType, ref List<List<SelectBtnPos>> pathListList)
    {
        if (IsStop)
        {
            return false;
        }

        // Standing on a tunnel's partner already reaches that tunnel, so the path is just endPos.
        if (food_array[endPos.Row, endPos.Col] == GRID_TYPE.TUNNEL && SelectBtnPosComparer.Comp.Equals(startPos, TunnelPos[endPos]))
        {
            pathList.Add(endPos);
            return true;
        }

        List<AStarNode> OpenList = new List<AStarNode>();
        List<AStarNode> CloseList = new List<AStarNode>();
        AStarNode beginNode = new AStarNode();
        beginNode.pos = startPos;
        OpenList.Add(beginNode);
        // On success, pathList holds endPos followed by the chain of parents back to startPos, end
        // first; ConnectPathList later turns it around.
        bool ret = NewAStarPathSub(food_array, OpenList, CloseList, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList);
        if (ret)
        {
            pathList.Add(endPos);
            if (CloseList.Count > 0)
            {
                for (AStarNode node = CloseList[CloseList.Count - 1]; node != null; node = node.parent)
                {
                    pathList.Add(node.pos);
                }
            }
        }
        return ret;
    }

    private bool NewAStarPathSub(GRID_TYPE[,] food_array, List<AStarNode> openList, List<AStarNode> closeList, SelectBtnPos endPos, bool eated, ref List<SelectBtnPos> foodPathList, GRID_TYPE eatType, ref List<SelectBtnPos> pathList, ref List<List<SelectBtnPos>> pathListList)
    {
        if (IsStop)
        {
            return false;
        }

        // Same loop as AStarPathSub, but with NewAStarPathSubCheckPass as the step test and no
        // forced tunnel jump.
        int minIdx = -1;
        float minF = float.MaxValue;
        for (int i = 0; i < openList.Count; ++i)
        {
            if (openList[i].F < minF)
            {
                if (null == openList[i].parent
                    || NewAStarPathSubCheckPass(food_array, openList[i].parent.pos, openList[i].pos, endPos, ref closeList, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
                {
                    minF = openList[i].F;
                    minIdx = i;
                }
            }
        }
        if (minIdx == -1)
        {
            return false;
        }
        AStarNode node = openList[minIdx];
        closeList.Add(node);
        openList.RemoveAt(minIdx);
        SelectBtnPos pos = node.pos;

        SelectBtnPos up_pos = new SelectBtnPos(pos.Row - 1, pos.Col);
        if (NewAStarCheckAndAddOpenList(food_array, up_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
        {
            return true;
        }

        SelectBtnPos down_pos = new SelectBtnPos(pos.Row + 1, pos.Col);
        if (NewAStarCheckAndAddOpenList(food_array, down_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
        {
            return true;
        }

        SelectBtnPos left_pos = new SelectBtnPos(pos.Row, pos.Col - 1);
        if (NewAStarCheckAndAddOpenList(food_array, left_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
        {
            return true;
        }

        SelectBtnPos right_pos = new SelectBtnPos(pos.Row, pos.Col + 1);
        if (NewAStarCheckAndAddOpenList(food_array, right_pos, ref openList, ref closeList, node, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
        {
            return true;
        }

        return NewAStarPathSub(food_array, openList, closeList, endPos, eated, ref foodPathList, eatType, ref pathList, ref pathListList);

    }

    private SelectBtnPos GetFirstTunnelFromTail(ref List<AStarNode> closeList)
    {
        // Follows parents from the last closed node and returns the first position that is a
        // tunnel in SelPathFoodArray, or null.
        if (closeList.Count < 0)
        {
            return null;
        }
        for (AStarNode node = closeList[closeList.Count - 1]; node != null; node = node.parent)
        {
            if (SelPathFoodArray[node.pos.Row, node.pos.Col] == GRID_TYPE.TUNNEL)
            {
                return node.pos;
            }
        }
        return null;
    }

    private SelectBtnPos GetFirstTunnelFromTail(ref List<SelectBtnPos> pathList, ref int nonTunelCnt)
    {
        // Scans from the end of pathList for the first tunnel, adding one to nonTunelCnt for each
        // cell passed before reaching it. Returns null when there is none.
        for (int i = pathList.Count - 1; i >= 0; --i)
        {
            SelectBtnPos selectPos = pathList[i];
            if (SelPathFoodArray[selectPos.Row, selectPos.Col] == GRID_TYPE.TUNNEL)
            {
                return selectPos;
            }
            nonTunelCnt++;
        }
        return null;
    }

    private bool NewAStarPathSubCheckPass(GRID_TYPE[,] food_array, SelectBtnPos from, SelectBtnPos to, SelectBtnPos endPos, ref List<AStarNode> closeList, bool eated, ref List<SelectBtnPos> foodPathList, GRID_TYPE eatType, ref List<SelectBtnPos> pathList, ref List<List<SelectBtnPos>> pathListList)
    {
        // The target must be on the board; a bunny that has eaten may not use EMPTY cells; no
        // other waiting bunny may be there, though the bunny's own cell is allowed; and the solver
        // fences must allow the step.
        if (SelBtnPosValid(to))
        {
            if (eated && GRID_TYPE.EMPTY == food_array[to.Row, to.Col])
            {
                return false;
            }
            if (AStarCheckIsBunny(to) && !SelectBtnPosComparer.Comp.Equals(to, SelPathBunnyPos[(int)eatType]))
            {
                return false;
            }
            if (CheckAllPass(from, to))
            {
                // Arriving at endPos adds checks. A tunnel end needs its partner free of bunnies,
                // and it fails when WhenAstarPathTailIsTunnelInvalid finds it to be the latest
                // tunnel of an earlier path with ordinary cells after it. A plain end applies that
                // same test to the latest tunnel on the walked chain.
                if (SelectBtnPosComparer.Comp.Equals(to, endPos))
                {
                    // tunnel not root
                    if (food_array[to.Row, to.Col] == GRID_TYPE.TUNNEL)
                    {
                        SelectBtnPos selectTunnelPos = TunnelPos[to];
                        if (AStarCheckIsBunny(selectTunnelPos))
                        {
                            return false;
                        }
                        if (WhenAstarPathTailIsTunnelInvalid(food_array, ref foodPathList, to, ref pathList, ref pathListList))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        SelectBtnPos tailTunnel = GetFirstTunnelFromTail(ref closeList);
                        if (null != tailTunnel)
                        {
                            if (WhenAstarPathTailIsTunnelInvalid(food_array, ref foodPathList, tailTunnel, ref pathList, ref pathListList))
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
        return false;
    }

    private bool NewAStarCheckAndAddOpenList(GRID_TYPE[,] food_array, SelectBtnPos newPos, ref List<AStarNode> openList, ref List<AStarNode> closeList, AStarNode curNode, SelectBtnPos endPos, bool eated, ref List<SelectBtnPos> foodPathList, GRID_TYPE eatType, ref List<SelectBtnPos> pathList, ref List<List<SelectBtnPos>> pathListList)
    {
        // Closed cells are never reopened.
        AStarNode inClose = closeList.Find(node => SelectBtnPosComparer.Comp.Equals(node.pos, newPos));

        if (null != inClose)
        {
            return false;
        }
        SelectBtnPos parentPos = curNode.pos;
        if (NewAStarPathSubCheckPass(food_array, parentPos, newPos, endPos, ref closeList, eated, ref foodPathList, eatType, ref pathList, ref pathListList))
        {
            if (SelectBtnPosComparer.Comp.Equals(newPos, endPos))
            {
                return true;
            }

            // Only EMPTY cells join the open list, so the walk reaches food or a tunnel only as
            // its final cell. A bunny that has eaten is refused EMPTY cells, so its direct walk
            // succeeds only when endPos is next to it.
            if (food_array[newPos.Row, newPos.Col] != GRID_TYPE.EMPTY)
            {
                return false;
            }

            AStarNode inOpen = openList.Find(node => SelectBtnPosComparer.Comp.Equals(node.pos, newPos));
            if (null != inOpen)
            {
                float newG = curNode.G + 1; // 参看AStarPathSub 每次搜索都是新的节点 + 1
                if (newG < inOpen.G)
                {
                    inOpen.G = newG;
                    inOpen.F = inOpen.G + inOpen.H;
                    inOpen.parent = curNode;
                }
            }
            else
            {
                AStarNode newNode = new AStarNode();
                newNode.pos = newPos;
                newNode.G = curNode.G + 1; // 参看AStarPathSub 每次搜索都是新的节点 + 1
                newNode.H = SelectBtnPosDis(endPos, newPos);
                newNode.F = newNode.G + newNode.H;
                newNode.parent = curNode;
                openList.Add(newNode);
            }
        }
        return false;
    }


    #endregion
}
