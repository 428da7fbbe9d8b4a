/*
 * A grid of typed, levelled cells that merge match-three style. CheckMerge scans every line
 * through the grid and marks cells in arrCell through mergeFlag. DoMerge then levels up the marked
 * keepers, and GenNewCell refills the consumed cells at the top of their column. Flags stay set
 * until ClearMergeFlag runs, so the expected order is ClearMergeFlag, CheckMerge, DoMerge,
 * GenNewCell. The board saves to and loads from a "type,level;" string.
 */
using System.Text;
using UnityEngine;


public class Chessboard
{
    /// <summary>
    /// Array slots keep their construction order, but each cell's row field changes in GenNewCell.
    /// All position lookups therefore search by the row and col fields rather than by index.
    /// </summary>
    public ChessboardCell[] arrCell;

    /// <summary>
    /// 检查合成时一条线上单元格的临时存储
    /// </summary>
    ChessboardCell[] arrCheck = new ChessboardCell[GameMath.ChessboardSize];

    /// <summary>
    /// Every cell is created first so that loading can fill them in. A null, empty or too-short
    /// save string falls back to a random board of level-1 cells.
    /// </summary>
    public Chessboard(string data)
    {
        arrCell = new ChessboardCell[16];
        for (int row = 0; row < GameMath.ChessboardSize; row++)
        {
            for (int col = 0; col < GameMath.ChessboardSize; col++)
            {
                ChessboardCell cell = new ChessboardCell();
                cell.row = row;
                cell.col = col;
                arrCell[row * GameMath.ChessboardSize + col] = cell;
            }
        }
        bool succeed = InitFromStrData(data);
        if (!succeed)
        {
            RandomInitData();
        }
    }

    /// <summary>
    /// Parses the GetStringData format. The trailing ';' yields one extra empty entry, which is
    /// never read. A non-numeric field makes int.Parse throw. exPower is not part of the format, so
    /// it always loads as 0.
    /// </summary>
    private bool InitFromStrData(string data)
    {
        bool succeed = false;
        if (!string.IsNullOrEmpty(data)) {
            string[] arrStrData = data.Split(';');
            if (arrStrData.Length >= 16) {
                succeed = true;

                for (int row = 0; row < GameMath.ChessboardSize; row++)
                {
                    for (int col = 0; col < GameMath.ChessboardSize; col++)
                    {
                        ChessboardCell cell = GetChessboardCell(row, col);
                        string[] arrStrCell = arrStrData[row * GameMath.ChessboardSize + col].Split(',');
                        cell.type = int.Parse(arrStrCell[0]);
                        cell.level = int.Parse(arrStrCell[1]);
                    }
                }
            }
        }
        return succeed;
    }

    /// <summary>
    /// Emits "type,level;" for each cell in row-major order of the current row fields. It reuses
    /// one static StringBuilder, so the returned string must be taken before another board calls
    /// this.
    /// </summary>
    public string GetStringData() {
        sb.Length = 0;
        for (int row = 0; row < GameMath.ChessboardSize; row++) 
        {
            for (int col = 0; col < GameMath.ChessboardSize; col++)
            {
                ChessboardCell cell = GetChessboardCell(row, col);
                sb.Insert(sb.Length, cell.type);
                sb.Insert(sb.Length, ",");
                sb.Insert(sb.Length, cell.level);
                sb.Insert(sb.Length, ";");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Linear search by the row and col fields; returns null when no cell has that position.
    /// </summary>
    public ChessboardCell GetChessboardCell(int row, int col)
    {
        for (int i = 0; i < arrCell.Length; i++)
        {
            if (arrCell[i].row == row && arrCell[i].col == col)
            {
                return arrCell[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sums GameMath.GetBulletPower over each cell's level; exPower is not counted here.
    /// </summary>
    public int GetPower()
    {
        int totalPower = 0;
        for (int i = 0; i < arrCell.Length; i++)
        {
            totalPower += GameMath.GetBulletPower(arrCell[i].level);
        }
        return totalPower;
    }

    void RandomInitData() {
        for (int i = 0; i < arrCell.Length; i++)
        {
            ChessboardCell cell = arrCell[i];
            // Random.Range(0, 1000) excludes 1000, and the modulo keeps the type in 0 to
            // ChessboardCellTypeCount - 1.
            cell.type = Random.Range(0, 1000) % GameMath.ChessboardCellTypeCount;
            cell.level = 1;
        }
    }

    /// <summary>
    /// 根据一维位置找到对应的单元格
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public ChessboardCell GetCell(int pos)
    {
        // Example with a board size of 4: pos 6 gives row 1, col 2.
        int row = pos / GameMath.ChessboardSize;
        int col = pos % GameMath.ChessboardSize;
        return GetChessboardCell(row, col);
    }

    /// <summary>
    /// 消除标记
    /// </summary>
    public void ClearMergeFlag() {
        for (int i = 0; i < arrCell.Length; i++)
        {
            arrCell[i].specialCell = false;
            arrCell[i].mergeFlag = -1;
        }
    }
    /// <summary>
    /// 检查棋盘上是否需要合成
    /// </summary>
    /// <returns>是否需要合成</returns>
    public bool CheckMerge() {
        // With col as a start column, each pass checks the vertical line, the down-right diagonal
        // and the down-left diagonal from row 0. The row-0 horizontal is checked only once, at col
        // 0. When col is above 0 it is reused as a row index to check that horizontal row, the
        // down-right diagonal from column 0, and the down-left diagonal from column 3. One cell
        // can be marked by several lines.
        bool hasMerge = false;
        for (int col = 0; col < GameMath.ChessboardSize; col++)
        {
            if (FillArrCheck(0, col, 1, 0) && CanArrCheckMerge())
            {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
            if (col == 0 && FillArrCheck(0, col, 0, 1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
            if (FillArrCheck(0, col, 1, 1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
            if (FillArrCheck(0,col,1,-1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }

            if (col == 0) {
                continue;
            }
            if (FillArrCheck(col, 0, 0, 1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
            if (FillArrCheck(col, 0, 1, 1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
            if (FillArrCheck(col, 3, 1, -1) && CanArrCheckMerge()) {
                hasMerge = true;
                SetArrCheckMergeFlag();
            }
        }

        return hasMerge;
    }

    /// <summary>
    /// Loads the cells from (row, col) stepping by (dirRow, dirCol) into arrCheck until the edge,
    /// leaving the unused slots null. It returns false when the line is shorter than CanMergeCount.
    /// </summary>
    private bool FillArrCheck(int row, int col, int dirRow, int dirCol) {
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            arrCheck[i] = null;
        }
        int nextRow;
        int nextCol;
        int count = 0;
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            nextRow = row + dirRow * i;
            nextCol = col + dirCol * i;
            if (nextRow >= GameMath.ChessboardSize || nextCol >= GameMath.ChessboardSize || nextRow < 0 || nextCol < 0) {
                break;
            }
            arrCheck[i] = GetChessboardCell(nextRow, nextCol);
            count++;
        }
        return count >= GameMath.CanMergeCount;
    }

    /// <summary>
    /// Finds the first run of adjacent cells with equal type and equal level below
    /// ChessboardCellMaxLevel, and leaves only that run non-null in arrCheck. Example with a
    /// CanMergeCount of 3: for the types A,B,B,B, index 1 breaks the run with a count of 1, so
    /// index 0 is cleared, and indices 1 to 3 end with a count of 3, which returns true.
    /// </summary>
    private bool CanArrCheckMerge() {
        int canMergeCount = 1;
        for (int i = 1; i < GameMath.ChessboardSize; i++)
        {
            if (arrCheck[i] == null) {
                break;
            }
            if (arrCheck[i].type != arrCheck[i - 1].type ||
                arrCheck[i].level != arrCheck[i - 1].level ||
                arrCheck[i].level >= GameMath.ChessboardCellMaxLevel)
            {
                // A run that is too short is wiped, including all earlier entries, and counting
                // restarts at cell i.
                if (canMergeCount < GameMath.CanMergeCount)
                {
                    for (int k = 0; k < i; k++)
                    {
                        arrCheck[k] = null;
                    }
                    canMergeCount = 1;
                }
                else {
                    // A long-enough run is kept, and everything from the breaking cell onward is
                    // cleared so that only that run stays.
                    for (int k = i; k < GameMath.ChessboardSize; k++)
                    {
                        arrCheck[k] = null;
                    }
                    break;
                }
            }
            else
            {
                canMergeCount++;
            }
        }

        return canMergeCount >= GameMath.CanMergeCount;
    }

    /// <summary>
    /// Marks the surviving cells of arrCheck: one keeper to level up and the rest to consume.
    /// </summary>
    private void SetArrCheckMergeFlag() {
        //负责升级的单元格
        ChessboardCell upgradeCell = GetArrCheckUpgradeCell();
        if (upgradeCell == null)
        {
            return;
        }
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            var cell = arrCheck[i];
            if (cell == null) {
                continue;
            }
            if (cell == upgradeCell)
            {
                // A keeper hit by several lines accumulates a count. For example, a cell chosen as
                // keeper by two lines ends with mergeFlag 2.
                cell.mergeFlag = cell.mergeFlag > 0 ? cell.mergeFlag + 1 : 1;
            }
            else
            {
                // A cell that is already a keeper from another line stays a keeper; any other cell
                // gets 0, which means consumed.
                cell.mergeFlag = cell.mergeFlag > 0 ? cell.mergeFlag : 0;
            }
        }
    }

    /// <summary>
    /// 选择合成后升级的单元格
    /// </summary>
    /// <returns></returns>
    private ChessboardCell GetArrCheckUpgradeCell() {
        //优先已有标记的单元格
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            // Any cell already flagged (0 or more) by an earlier line is reused, so overlapping
            // lines share their keeper.
            if (arrCheck[i] != null && arrCheck[i].mergeFlag > -1)
            {
                return arrCheck[i];
            }
        }

        //其次特殊单元格
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            if (arrCheck[i] != null && arrCheck[i].specialCell) {
                return arrCheck[i];
            }
        }
        
        //最后选择第一个
        for (int i = 0; i < GameMath.ChessboardSize; i++)
        {
            if (arrCheck[i] != null)
            {
                return arrCheck[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 应用合成
    /// </summary>
    public void DoMerge() {
        for (int i = 0; i < arrCell.Length; i++)
        {
            var cell = arrCell[i];
            // A mergeFlag of 2 adds 5 to exPower and 3 adds 10; a single merge levels up without a
            // bonus.
            if (cell.mergeFlag > 0)
            {
                cell.level++;
                //第二个及以上，额外附加伤害
                cell.exPower += (cell.mergeFlag - 1) * 5;
            }
        }
    }
    /// <summary>
    /// 生成新单元格
    /// </summary>
    public void GenNewCell() {
        // Each consumed cell is reset to a random level-1 cell and lifted to row 0, and the cells
        // above it in that column drop one row. Example: consuming the cell at row 2 moves the old
        // rows 0 and 1 to rows 1 and 2. mergeFlag is not reset here.
        for (int i = 0; i < GameMath.ChessboardSize; i++) {
            for (int j = 0; j < GameMath.ChessboardSize; j++) {
                var cell = GetChessboardCell(i, j);
                if (cell.mergeFlag == 0) {
                    cell.level = 1;
                    cell.exPower = 0;
                    cell.type = Random.Range(0, 1000) % GameMath.ChessboardCellTypeCount;

                    //上方的单元格均下降一行
                    for (int down = i - 1; down >= 0; down--)
                    {
                        var cellDown = GetChessboardCell(down, j);
                        cellDown.row++;
                    }

                    //新单元格置于顶部
                    cell.row = 0;
                }
            }
        }
    }

    /// <summary>
    /// One builder shared by every Chessboard instance through GetStringData.
    /// </summary>
    static StringBuilder sb = new StringBuilder(200);
}

public class ChessboardCell
{
    /// <summary>
    /// row 行，col 列，均从0开始
    /// </summary>
    public int row, col;
    /// <summary>
    /// 箱子类型
    /// </summary>
    public int type;
    /// <summary>
    /// 箱子等级
    /// </summary>
    public int level;
    /// <summary>
    /// 合成后额外子弹伤害
    /// </summary>
    public int exPower;

    /// <summary>
    /// Second choice after already-flagged cells when GetArrCheckUpgradeCell picks which cell of a
    /// line to keep.
    /// </summary>
    public bool specialCell;
    /// <summary>
    /// 负数的标记表示未合成，0 为被合成消除的，>0表示需要升级的
    /// </summary>
    public int mergeFlag = -1;

    /// <summary>
    /// Maps type 1 to "B" and type 2 to "C"; every other value, including 0 and negatives, maps to
    /// "A".
    /// </summary>
    public static string GetBodyResEx(int _type) {
        if (_type == 1)
        {
            return "B";
        }
        else if (_type == 2)
        {
            return "C";
        }
        return "A";
    }
}
