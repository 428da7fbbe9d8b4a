/*
 * Builds 4x4 boards from saved text and checks the merge cycle in its order of calls: CheckMerge
 * marks cells, DoMerge upgrades the marked targets, and GenNewCell drops the surviving cells down
 * and fills the gaps with level-1 cells.
 */
using Xunit;

public class ChessboardTests
{
    // Rows of types and of levels, e.g. "0120" and "1115", to the saved "type,level;" form.
    static string Data(string[] types, string[] levels)
    {
        string data = "";
        for (int i = 0; i < 16; i++)
        {
            // Indexing a row string gives a char, which joins the string as its character; cell i
            // is row i/4, column i%4, so i=6 is row 1, column 2.
            data += types[i / 4][i % 4] + "," + levels[i / 4][i % 4] + ";";
        }
        return data;
    }

    [Fact]
    public void MergesLinesLevelsUpAndDropsNewCells()
    {
        // Row 0 and column 0 meet at (0,0): it upgrades twice over, the four others go.
        string data = Data(new[] { "0001", "0122", "0211", "1202" }, new[] { "1111", "1111", "1111", "1111" });
        var board = new Chessboard(data);
        Assert.Equal(data, board.GetStringData());
        ChessboardCell corner = board.GetChessboardCell(0, 0), bottom = board.GetChessboardCell(3, 0);
        Assert.True(board.CheckMerge());
        // A mergeFlag of 2 is a target shared by two lines, 1 (below) a target of one line, 0 a
        // cell merged away and -1 a cell left alone.
        Assert.Equal((2, 0, 0), (corner.mergeFlag, board.GetChessboardCell(2, 0).mergeFlag, board.GetChessboardCell(0, 2).mergeFlag));
        Assert.Equal(-1, board.GetChessboardCell(0, 3).mergeFlag);
        board.DoMerge();
        Assert.Equal((2, 5), (corner.level, corner.exPower));
        board.GenNewCell();
        Assert.Equal((2, 0, 3), (corner.row, corner.col, bottom.row));
        Assert.All(new[] { board.GetChessboardCell(0, 0), board.GetChessboardCell(1, 0), board.GetChessboardCell(0, 1) }, cell => Assert.Equal(1, cell.level));
        // Index 8 is row 2, column 0, where the upgraded corner landed, so a save and reload keeps
        // its type 0 and level 2.
        Assert.Equal("0,2", new Chessboard(board.GetStringData()).GetStringData().Split(';')[8]);

        // Both diagonals merge (the long one from its second cell); three at level 5 do not.
        board = new Chessboard(Data(new[] { "2120", "0102", "2012", "2221" }, new[] { "1111", "1111", "1111", "5551" }));
        ChessboardCell diagonal = board.GetChessboardCell(1, 1), anti = board.GetChessboardCell(0, 3);
        Assert.True(board.CheckMerge());
        Assert.Equal((-1, -1), (board.GetChessboardCell(0, 0).mergeFlag, board.GetChessboardCell(3, 1).mergeFlag));
        Assert.Equal((1, 1, 0, 0), (diagonal.mergeFlag, anti.mergeFlag, board.GetChessboardCell(3, 3).mergeFlag, board.GetChessboardCell(2, 1).mergeFlag));
        board.DoMerge();
        board.GenNewCell();
        Assert.Equal((2, 2, 2, 1), (diagonal.level, anti.level, diagonal.row, anti.row));
        Assert.Equal(5, board.GetChessboardCell(3, 1).level);
        // Three level-5 cells at 16 each, the two upgraded cells at 2 each and the eleven level-1
        // cells at 1 each.
        Assert.Equal(3 * 16 + 2 * 2 + 11, board.GetPower());
    }
}
