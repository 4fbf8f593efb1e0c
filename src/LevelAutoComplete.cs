/*
 * Rewrites a level grid in place, turning rough cell codes into the road, plot and border pieces
 * that fit their neighbours, and returns the same array. AutoComplete makes two row-major sweeps.
 * The first reshapes road cells from their four neighbours. The second reshapes plain plots, then
 * tests each non-ground cell against a series of edge patterns and writes a sized border piece
 * into the first cell of a matching run. Both sweeps write as they go, so later cells see the
 * reshaped values of cells above and to the left. The static predicates at the end decide which
 * codes count as ground, empty, road or plot for these tests.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no fields or instance members; every member is static.
/// </summary>
public class LevelAutoComplete : MonoBehaviour
{
    /// <summary>
    /// Expects a rectangular grid read as level[row].cells[column]. The width comes from row 0
    /// alone, so every row must be at least that long, and an empty array throws on the first read.
    /// The cells are rewritten in place and the same array is returned.
    /// </summary>
    public static LevelData.CellsRow[] AutoComplete(LevelData.CellsRow[] level)
    {
        // x is the column count and y the row count; i walks columns and j walks rows, so row j-1
        // is the one above.
        var matrixSize = new Vector2Int(level[0].cells.Length, level.Length);
        for (var j = 0; j < matrixSize.y; j++)
        {
            for (var i = 0; i < matrixSize.x; i++)
            {
                var blockType = (BlockType)level[j].cells[i];
                // The codes the road pass normalizes. RoadBridgeVertical, RoadBridgeHorizontal and
                // RoadUnderline are not listed, so cells already holding them keep their code on
                // this pass.
                var roadTypes = new List<BlockType>
            {
                BlockType.Road,
            BlockType.RoadCornerBottomLeft,
            BlockType.RoadCornerBottomRight,
            BlockType.RoadCornerTopLeft,
            BlockType.RoadCornerTopRight,
            BlockType.RoadHorizontal,
            BlockType.RoadVertical,
            BlockType.RoadBridge,

            };
                // All four neighbours of a road cell are read without range checks, so road cells
                // are expected away from the outer rows and columns of the grid.
                if (roadTypes.Contains(blockType))
                {
                    // Resetting to plain Road first means a cell that matches none of the cases
                    // below ends up as Road, whatever shape it held before. A second call
                    // therefore derives shapes again rather than keeping old ones.
                    level[j].cells[i] = (int)BlockType.Road;

                    // Cases are tried in order and the first match wins: the left-right pair, then
                    // the up-down pair, then the four corners. A cell with roads left, right and
                    // above becomes horizontal, and a cell touching a road on one side or none
                    // stays Road. Neighbours above and to the left were already reshaped earlier
                    // in this sweep, which is why the tests use IsAnyRoad and not the Road code
                    // alone.
                    if (IsAnyRoad(level[j].cells[i - 1]) && IsAnyRoad(level[j].cells[i + 1]))
                    {
                        // Nothing above and nothing below makes the horizontal piece a bridge.
                        // Example: with roads at (j, i-1) and (j, i+1) and None at (j-1, i) and
                        // (j+1, i), cell (j, i) becomes RoadBridge and (j+1, i) becomes
                        // RoadUnderline. Any other code above or below gives RoadHorizontal
                        // instead.
                        if (level[j - 1].cells[i] == (int)BlockType.None && level[j + 1].cells[i] == (int)BlockType.None)
                        {
                            level[j].cells[i] = (int)BlockType.RoadBridge;
                            // This writes into the row the sweep reaches next. RoadUnderline is
                            // not in roadTypes, so that cell is not reshaped when the sweep
                            // arrives. IsAnyRoad rejects it, so it never links the roads beside
                            // it.
                            level[j + 1].cells[i] = (int)BlockType.RoadUnderline;
                        }
                        else
                        {
                            //middle
                            level[j].cells[i] = (int)BlockType.RoadHorizontal;
                        }
                    }
                    else if (IsAnyRoad(level[j + 1].cells[i]) && IsAnyRoad(level[j - 1].cells[i]))
                    {
                        // Mirrors the bridge test for a vertical road and needs None on both
                        // sides. Unlike the horizontal bridge it writes no underline, and
                        // RoadBridgeVertical is outside roadTypes, so a later call leaves it as it
                        // is.
                        if (level[j].cells[i - 1] == (int)BlockType.None && level[j].cells[i + 1] == (int)BlockType.None)
                        {
                            level[j].cells[i] = (int)BlockType.RoadBridgeVertical;
                        }
                        else
                        {
                            //middle
                            level[j].cells[i] = (int)BlockType.RoadVertical;
                        }
                    }
                    else if (IsAnyRoad(level[j - 1].cells[i]) && IsAnyRoad(level[j].cells[i - 1]))
                    {
                        //left top
                        level[j].cells[i] = (int)BlockType.RoadCornerTopLeft;
                    }
                    else if (IsAnyRoad(level[j + 1].cells[i]) && IsAnyRoad(level[j].cells[i - 1]))
                    {
                        //left bottom
                        level[j].cells[i] = (int)BlockType.RoadCornerBottomLeft;
                    }
                    else if (IsAnyRoad(level[j - 1].cells[i]) && IsAnyRoad(level[j].cells[i + 1]))
                    {
                        //right top
                        level[j].cells[i] = (int)BlockType.RoadCornerTopRight;
                    }
                    else if (IsAnyRoad(level[j + 1].cells[i]) && IsAnyRoad(level[j].cells[i + 1]))
                    {
                        //right bottom
                        level[j].cells[i] = (int)BlockType.RoadCornerBottomRight;
                    }
                }
            }
        }
        // The second sweep starts only after every road cell is shaped, so bridges and underlines
        // already exist when the border runs look for them.
        for (var j = 0; j < matrixSize.y; j++)
        {
            for (var i = 0; i < matrixSize.x; i++)
            {
                var blockType = (BlockType)level[j].cells[i];
                // This relies on GreenLeftGray through GreenLeftGrayRightGray having adjacent values
                // (313 to 315) in BlockType. Any value between them is skipped too.
                var isGroundSide = blockType >= BlockType.GreenLeftGray && blockType <= BlockType.GreenLeftGrayRightGray;
                if (isGroundSide)
                {
                    continue;
                }
                // Taken once, before any write to this cell. Every border pattern below requires
                // it to be false, so only non-ground cells can start a border piece. A cell that
                // is not ground is not always empty, because IsEmpty accepts fewer codes.
                var isSelfGround = IsGround(level[j].cells[i]);

                // Only the plain PlaceToBuild code is reshaped here. A cell already holding a
                // variant is ground, so it reaches the else branch, matches no border pattern and
                // keeps its shape. As with roads, all four neighbours are read without range
                // checks, so plots are expected away from the grid's outer edge.
                if (level[j].cells[i] == (int)BlockType.PlaceToBuild)
                {
                    // Each flag is true when that side is open, meaning not a plot. Top reads row
                    // j-1 and Bottom reads row j+1, as for roads. Neighbours already reshaped still
                    // count as plots, because IsPlaceToBuild accepts every foundation variant.
                    var topOpen = !IsPlaceToBuild(level[j - 1].cells[i]);
                    var leftOpen = !IsPlaceToBuild(level[j].cells[i - 1]);
                    var bottomOpen = !IsPlaceToBuild(level[j + 1].cells[i]);
                    var rightOpen = !IsPlaceToBuild(level[j].cells[i + 1]);
                    //16 variants of combination

                    if (topOpen && leftOpen && bottomOpen && rightOpen)
                    {
                        // Tested first because a plot open on all four sides also passes each
                        // three-side test below.
                        level[j].cells[i] = (int)BlockType.PlaceToBuildAllCorner;
                    }
                    else if (leftOpen && bottomOpen && rightOpen)
                    {
                        // With three open sides the piece is named for the one closed side: open
                        // left, bottom and right with a plot above gives DoubleCornerTop.
                        level[j].cells[i] = (int)BlockType.PlaceToBuildDoubleCornerTop;
                    }
                    else if (leftOpen && topOpen && rightOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildDoubleCornerBottom;
                    }
                    else if (bottomOpen && rightOpen && topOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildDoubleCornerLeft;
                    }
                    else if (bottomOpen && leftOpen && topOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildDoubleCornerRight;
                    }
                    else if (bottomOpen && rightOpen)
                    {
                        // Corner names face away from the open sides: with bottom and right open
                        // the piece is TopLeft. Combinations not listed, such as only left and
                        // right open or a single open side, keep PlaceToBuild.
                        level[j].cells[i] = (int)BlockType.PlaceToBuildCornerTopLeft;
                    }
                    else if (leftOpen && bottomOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildCornerTopRight;
                    }
                    else if (topOpen && rightOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildCornerBottomLeft;
                    }
                    else if (leftOpen && topOpen)
                    {
                        level[j].cells[i] = (int)BlockType.PlaceToBuildCornerBottomRight;
                    }

                }

                else
                {
                    // Bridge codes are skipped here. They count as empty to the run scans below,
                    // which may pass over them and reset them to None while working on a
                    // neighbouring cell.
                    if (IsBridgeRoad(level[j].cells[i]))
                    {
                        continue;
                    }
                    // Top border. This cell must have ground directly below and no ground to its
                    // left, below-left or right. The below-left test means only the first cell
                    // over a ground edge can start a run; the cells after it have ground
                    // below-left and fall past this pattern.
                    if (!isSelfGround && j + 1 < matrixSize.y && i + 1 < matrixSize.x && IsGround(level[j + 1].cells[i]))
                    {
                        if (i == 0 || !IsGround(level[j].cells[i - 1]))
                        {
                            if (i == 0 || !IsGround(level[j + 1].cells[i - 1]))
                            {
                                if (!IsGround(level[j].cells[i + 1]))
                                {
                                    var saveBlock = false;
                                    var length = 1;
                                    var isHaveBridge = false;
                                    // length counts this cell plus each following cell in row j
                                    // that is empty and has ground below. Example: ground in row
                                    // j+1 at columns 4 to 7, with row j empty from 4 to 8 and row
                                    // j+1 empty at 8. Starting at i = 4 the loop accepts columns
                                    // 5, 6 and 7 and stops at 8 with length 4.
                                    while (i + length < matrixSize.x && IsEmpty(level[j].cells[i + length]) && IsGround(level[j + 1].cells[i + length]))
                                    {
                                        // A bridge on the run is reset to None when it is passed,
                                        // before the run is known to qualify, so it is removed
                                        // whether or not a piece is placed.
                                        if (IsBridgeRoad(level[j].cells[i + length]))
                                        {
                                            isHaveBridge = true;
                                            level[j].cells[i + length] = (int)BlockType.None;
                                        }
                                        length++;
                                    }

                                    // && binds before ||, so reaching the grid's right edge
                                    // qualifies on its own. Otherwise the next cell and the one
                                    // under it must both be empty, meaning the ground edge stops
                                    // where the run stops. In the example above, column 8 is empty
                                    // in both rows, so the run qualifies and length 4 picks
                                    // BorderTop4x2.
                                    if (i + length >= matrixSize.x || IsEmpty(level[j].cells[i + length]) && IsEmpty(level[j + 1].cells[i + length]))
                                    {
                                        saveBlock = true;
                                    }

                                    if (saveBlock)
                                    {
                                        var typeToAdd = BlockType.None;
                                        if (isHaveBridge)
                                        {
                                            // When a bridge was crossed, only a run of 3 has a
                                            // piece; any other length leaves None.
                                            switch (length)
                                            {
                                                case 3: typeToAdd = BlockType.BorderTopWithBridge3x1; break;
                                            }
                                        }
                                        else
                                        {
                                            // Without a bridge, lengths 2 to 10 have pieces.
                                            // Length 1 or more than 10 leaves None, and the cell
                                            // then goes on to the next pattern.
                                            switch (length)
                                            {
                                                case 2: typeToAdd = BlockType.BorderTop2x1; break;
                                                case 3: typeToAdd = BlockType.BorderTop3x1; break;
                                                case 4: typeToAdd = BlockType.BorderTop4x2; break;
                                                case 5: typeToAdd = BlockType.BorderTop5x2; break;
                                                case 6: typeToAdd = BlockType.BorderTop6x2; break;
                                                case 7: typeToAdd = BlockType.BorderTop7x2; break;
                                                case 8: typeToAdd = BlockType.BorderTop8x2; break;
                                                case 9: typeToAdd = BlockType.BorderTop9x2; break;
                                                case 10: typeToAdd = BlockType.BorderTop10x2; break;
                                            }
                                        }
                                        if (typeToAdd != BlockType.None)
                                        {
                                            // Only the first cell of the run takes the piece; the
                                            // rest of the run keeps its empty codes.
                                            level[j].cells[i] = (int)typeToAdd;
                                            // A placed piece ends the pattern checks for this
                                            // cell.
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Right-side border, running down. Ground must be directly to the right, with
                    // no ground above, above-right or below. So only the top cell beside a ground
                    // column starts a run; the cells below it have ground above-right and fall
                    // past this pattern.
                    if (!isSelfGround && i + 1 < matrixSize.x && IsGround(level[j].cells[i + 1]))
                    {
                        if (j == 0 || !IsGround(level[j - 1].cells[i]))
                        {
                            if (j == 0 || i >= matrixSize.x - 1 || !IsGround(level[j - 1].cells[i + 1]))
                            {
                                if (j >= matrixSize.y - 1 || !IsGround(level[j + 1].cells[i]))
                                {
                                    var saveBlock = false;
                                    var isHaveBridge = false;
                                    var length = 1;
                                    // length counts this cell plus each following row whose cell
                                    // in column i is empty and has ground in column i+1.
                                    while (j + length < matrixSize.y && IsEmpty(level[j + length].cells[i]) && IsGround(level[j + length].cells[i + 1]))
                                    {
                                        if (IsBridgeRoad(level[j + length].cells[i]))
                                        {
                                            isHaveBridge = true;
                                            // The cell below a cleared bridge is also set to None,
                                            // which removes the RoadUnderline the road pass put
                                            // under a RoadBridge.
                                            level[j + length].cells[i] = (int)BlockType.None;
                                            level[j + length + 1].cells[i] = (int)BlockType.None;
                                        }
                                        length++;
                                    }

                                    // Qualifies at the bottom of the grid, or when the next cell
                                    // down and the one to its right are both empty, so the ground
                                    // column ends where the run ends.
                                    if (j + length >= matrixSize.y || IsEmpty(level[j + length].cells[i]) && IsEmpty(level[j + length].cells[i + 1]))
                                    {
                                        saveBlock = true;
                                    }

                                    if (saveBlock)
                                    {
                                        var typeToAdd = BlockType.None;
                                        if (isHaveBridge)
                                        {
                                            switch (length)
                                            {
                                                case 3: typeToAdd = BlockType.BorderMiddleWithBridge1x3Right; break;
                                            }
                                        }
                                        else
                                        {
                                            // Lengths 2 to 5 have pieces; other lengths leave None
                                            // and fall through.
                                            switch (length)
                                            {
                                                case 2: typeToAdd = BlockType.BorderMiddle1x2Right; break;
                                                case 3: typeToAdd = BlockType.BorderMiddle1x3Right; break;
                                                case 4: typeToAdd = BlockType.BorderMiddle2x4Right; break;
                                                case 5: typeToAdd = BlockType.BorderMiddle2x5Right; break;
                                            }
                                        }
                                        if (typeToAdd != BlockType.None)
                                        {
                                            level[j].cells[i] = (int)typeToAdd;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Border middle (left)
                    if (!isSelfGround && j > 0 && i > 0 && IsGround(level[j].cells[i - 1]) && !IsGround(level[j - 1].cells[i - 1]) && !IsGround(level[j - 1].cells[i]))
                    {
                        // Left-side border, the mirror of the right-side run. It needs ground to
                        // the left and no ground above or above-left, tested in the condition just
                        // above, and none below. Because that condition needs j > 0, this run
                        // cannot start in row 0.
                        if (j + 1 >= matrixSize.y || !IsGround(level[j + 1].cells[i]))
                        {
                            var saveBlock = false;
                            var isHaveBridge = false;
                            var length = 1;
                            // Walks down while column i-1 is ground and column i is empty,
                            // clearing bridges and the cells under them as the right-side run
                            // does.
                            while (j + length < matrixSize.y && IsGround(level[j + length].cells[i - 1]) && IsEmpty(level[j + length].cells[i]))
                            {
                                if (IsBridgeRoad(level[j + length].cells[i]))
                                {
                                    isHaveBridge = true;
                                    level[j + length].cells[i] = (int)BlockType.None;
                                    level[j + length + 1].cells[i] = (int)BlockType.None;
                                }
                                length++;
                            }

                            if (j + length >= matrixSize.y || IsEmpty(level[j + length].cells[i - 1]) && IsEmpty(level[j + length].cells[i]))
                            {
                                saveBlock = true;
                            }

                            if (saveBlock)
                            {
                                var typeToAdd = BlockType.None;
                                if (isHaveBridge)
                                {
                                    switch (length)
                                    {
                                        case 3: typeToAdd = BlockType.BorderMiddleWithBridge1x3Left; break;
                                    }
                                }
                                else
                                {
                                    // Same lengths as the right-side run: 2 to 5.
                                    switch (length)
                                    {
                                        case 2: typeToAdd = BlockType.BorderMiddle1x2Left; break;
                                        case 3: typeToAdd = BlockType.BorderMiddle1x3Left; break;
                                        case 4: typeToAdd = BlockType.BorderMiddle2x4Left; break;
                                        case 5: typeToAdd = BlockType.BorderMiddle2x5Left; break;
                                    }
                                }
                                if (typeToAdd != BlockType.None)
                                {
                                    level[j].cells[i] = (int)typeToAdd;
                                    continue;
                                }
                            }
                        }
                    }

                    // Bottom border. This cell sits under the leftmost cell of a ground edge, with
                    // ground above and no ground above-left, left or right. The run then extends
                    // right along the underside of that edge.
                    if (!isSelfGround && j > 0 && i + 1 < matrixSize.x && IsGround(level[j - 1].cells[i]))
                    {
                        if (i == 0 || !IsGround(level[j - 1].cells[i - 1]))
                        {
                            if (i == 0 || !IsGround(level[j].cells[i - 1]))
                            {
                                if (!IsGround(level[j].cells[i + 1]))
                                {
                                    var saveBlock = false;
                                    var isHaveBridge = false;
                                    var length = 1;
                                    // length counts this cell plus each following cell in row j
                                    // that is empty and has ground above it.
                                    while (i + length < matrixSize.x && IsGround(level[j - 1].cells[i + length]) && IsEmpty(level[j].cells[i + length]))
                                    {
                                        if (IsBridgeRoad(level[j].cells[i + length]))
                                        {
                                            isHaveBridge = true;
                                            level[j].cells[i + length] = (int)BlockType.None;
                                        }
                                        length++;
                                    }

                                    // Unlike the top border, this run also qualifies when the next
                                    // cell and the one above it are only not ground. So a code
                                    // that is neither ground nor empty, such as a border piece,
                                    // ends a qualifying run too.
                                    if (i + length >= matrixSize.x || !IsGround(level[j - 1].cells[i + length]) && !IsGround(level[j].cells[i + length]))
                                    {
                                        saveBlock = true;
                                    }
                                    // Logs the cell as (row, column), the reverse of the x/y order
                                    // of matrixSize, with the run length and whether it qualifies.
                                    Debug.Log("Position = " + new Vector2Int(j, i) + ". Length = " + length + ". Should add = " + saveBlock);
                                    if (saveBlock)
                                    {
                                        var typeToAdd = BlockType.None;
                                        if (isHaveBridge)
                                        {
                                            switch (length)
                                            {
                                                case 3: typeToAdd = BlockType.BorderBottomWithBridge3x1; break;
                                            }
                                        }
                                        else
                                        {
                                            // Lengths 3 to 10 have pieces here; unlike the top
                                            // border, a run of 2 gets none.
                                            switch (length)
                                            {
                                                case 3: typeToAdd = BlockType.BorderBottom3x1; break;
                                                case 4: typeToAdd = BlockType.BorderBottom4x1; break;
                                                case 5: typeToAdd = BlockType.BorderBottom5x2; break;
                                                case 6: typeToAdd = BlockType.BorderBottom6x2; break;
                                                case 7: typeToAdd = BlockType.BorderBottom7x2; break;
                                                case 8: typeToAdd = BlockType.BorderBottom8x2; break;
                                                case 9: typeToAdd = BlockType.BorderBottom9x2; break;
                                                case 10: typeToAdd = BlockType.BorderBottom10x2; break;
                                            }
                                        }
                                        if (typeToAdd != BlockType.None)
                                        {
                                            level[j].cells[i] = (int)typeToAdd;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //Corners
                    if (!isSelfGround && j > 0 && i >= 0 && i < matrixSize.x - 1 && IsGround(level[j - 1].cells[i + 1]) && IsGround(level[j - 1].cells[i]) && IsGround(level[j].cells[i + 1]))
                    {
                        // This cell has ground above, above-right and to the right. length
                        // measures the empty stretch leftward under ground in row j-1, counting
                        // this cell. height measures the empty stretch downward beside ground in
                        // column i+1, counting row j. Piece names give length first and height
                        // second.
                        var isBlockToAdd = false;
                        var length = 1;
                        while (i - length >= 0 && IsGround(level[j - 1].cells[i - length]) && IsEmpty(level[j].cells[i - length]))
                        {
                            length++;
                        }
                        // Placed only if the leftward stretch reaches the grid edge or ends at an
                        // empty cell, meaning the ground above ran out before the empty cells did.
                        if (i - length < 0 || IsEmpty(level[j].cells[i - length]))
                        {
                            isBlockToAdd = true;
                        }

                        if (isBlockToAdd)
                        {
                            var typeToAdd = BlockType.None;
                            var height = 0;
                            // height starts at 0 with row j itself. If this cell is not empty,
                            // height stays 0 and no piece is chosen.
                            while (IsGround(level[j + height].cells[i + 1]) && IsEmpty(level[j + height].cells[i]))
                            {
                                height++;
                            }

                            // Enclosed means the downward stretch was stopped by ground in this
                            // column, not by the right-hand ground ending. An enclosed stretch has
                            // a piece only at height 1, BorderInsideRight1x1.
                            var isEnclosed = IsGround(level[j + height].cells[i]);

                            if (!isEnclosed)
                            {
                                if (height >= 1)
                                {
                                    // Example: length 3 with height 2 fails every earlier branch
                                    // and picks BorderCornerBottom3x2Right in the last one. The
                                    // branch for height 2 and length 4 or more comes earlier and
                                    // takes every longer stretch of that height. Pairs not listed,
                                    // such as height 1 with length 3, leave None.
                                    if (height == 1 && length == 1)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom1x1Right;
                                    }
                                    else if (height == 2 && length == 1)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom1x2Right;
                                    }
                                    else if (height == 1 && length == 2)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom2x1Right;
                                    }
                                    else if (height == 2 && length == 2)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom2x2Right;
                                    }
                                    else if (height == 2 && length >= 4)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom4x2Right;
                                    }

                                    else if (height == 3 && length == 3)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom3x3Right;
                                    }

                                    else if (height == 3 && length == 6)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom6x3Right;
                                    }

                                    else if (height == 4 && length >= 6)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom6x4Right;
                                    }

                                    else if (height == 2 && length == 3)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom3x2Right;
                                    }
                                }
                            }
                            else
                            {
                                if (height == 1)
                                {
                                    typeToAdd = BlockType.BorderInsideRight1x1;
                                }
                            }
                            if (typeToAdd != BlockType.None)
                            {
                                level[j].cells[i] = (int)typeToAdd;
                                continue;
                            }
                        }
                    }
                    // This cell has ground below-left, below and to the left. length counts the
                    // empty cells rightward, starting with this one, that have ground below. The
                    // count ends at the grid edge, at a non-empty cell, or where the ground below
                    // stops.
                    if (!isSelfGround && j < matrixSize.y - 1 && i > 0 && i < matrixSize.x - 1 && IsGround(level[j + 1].cells[i - 1]) && IsGround(level[j + 1].cells[i]) && IsGround(level[j].cells[i - 1]))
                    {
                        var isBlockToAdd = false;
                        var length = 1;
                        while (i + length < matrixSize.x && IsEmpty(level[j].cells[i + length]) && IsGround(level[j + 1].cells[i + length]))
                        {
                            length++;
                        }
                        // Reaching the edge, or stopping at an empty cell where the ground below
                        // ended, makes this a corner. Stopping at a non-empty cell sends it to the
                        // else branch, which treats it as a gap between two ground columns.
                        if (i + length > matrixSize.x - 1 || IsEmpty(level[j].cells[i + length]))
                        {
                            isBlockToAdd = true;
                        }

                        if (isBlockToAdd)
                        {
                            var typeToAdd = BlockType.None;

                            var height = 0;

                            // height counts rows upward, starting at row j, while the column to
                            // the left is ground.
                            while (IsGround(level[j - height].cells[i - 1]))
                            {
                                height++;
                            }
                            if (height >= 1)
                            {
                                // Names give length before height, so height 3 with length 2 gives
                                // BorderCornerTop2x3Left. Most pairs need an exact match. Only the
                                // last two branches accept any length of 6 or more, for height 3
                                // and for height 4 or more. Height 5 with length 4, for instance,
                                // gets no piece.
                                if (height == 2 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x2Left;
                                }
                                else if (height == 2 && length == 3)
                                {
                                    typeToAdd = BlockType.BorderCornerTop3x2Left;
                                }
                                else if (height == 3 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x3Left;
                                }

                                else if (height == 3 && length == 3)
                                {
                                    typeToAdd = BlockType.BorderCornerTop3x3Left;
                                }
                                else if (height == 2 && length == 4)
                                {
                                    typeToAdd = BlockType.BorderCornerTop4x2Left;
                                }
                                else if (height == 6 && length == 4)
                                {
                                    typeToAdd = BlockType.BorderCornerTop4x6Left;
                                }
                                else if (height == 1 && length == 1)
                                {
                                    typeToAdd = BlockType.BorderCornerTop1x1Left;
                                }
                                else if (height == 1 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x1Left;
                                }
                                else if (height == 3 && length >= 6)
                                {
                                    typeToAdd = BlockType.BorderCornerTop6x3Left;
                                }
                                else if (height >= 4 && length >= 6)
                                {
                                    typeToAdd = BlockType.BorderCornerTop6x4Left;
                                }

                            }
                            if (typeToAdd != BlockType.None)
                            {
                                level[j].cells[i] = (int)typeToAdd;
                            }
                        }
                        else
                        {
                            var height = 0;
                            var shouldLoop = true;
                            // Climbs from row j while both column i-1 and column i+length are
                            // ground and no cell between them is ground; height counts the rows
                            // that pass.
                            while (shouldLoop && IsGround(level[j - height].cells[i - 1]) && IsGround(level[j - height].cells[i + length]))
                            {
                                for (int x = 0; x < length; x++)
                                {
                                    if (IsGround(level[j - height].cells[i + x]))
                                    {
                                        shouldLoop = false;
                                        break;
                                    }
                                }
                                if (shouldLoop)
                                {
                                    height++;
                                }
                            }
                            // A piece is chosen only if the row where the climb stopped still has
                            // no ground between the two columns, so the side columns ended before
                            // the gap closed. Example: ground columns at i-1 and i+2 in rows j-1
                            // and j only, with no ground between them. Rows j and j-1 pass, and
                            // row j-2 fails on the side columns. height is 2 and the gap stays
                            // open, giving BorderInsideTop2x2.
                            var shouldAddBlock = true;
                            for (int x = 0; x < length; x++)
                            {
                                if (IsGround(level[j - height].cells[i + x]))
                                {
                                    shouldAddBlock = false;
                                    break;
                                }
                            }
                            if (shouldAddBlock && height >= 1)
                            {
                                var typeToAdd = BlockType.None;

                                if (length == 1 && height == 1)
                                {
                                    typeToAdd = BlockType.BorderInsideTop1x1;
                                }
                                else if (length == 2 && height == 2)
                                {
                                    typeToAdd = BlockType.BorderInsideTop2x2;
                                }
                                else if (length == 2 && height == 3)
                                {
                                    typeToAdd = BlockType.BorderInsideTop2x3;
                                }
                                else if (length == 2 && height == 4)
                                {
                                    typeToAdd = BlockType.BorderInsideTop2x4;
                                }
                                if (typeToAdd != BlockType.None)
                                {
                                    level[j].cells[i] = (int)typeToAdd;
                                    continue;
                                }
                            }
                        }
                    }

                    // Mirror of the pattern above, for ground below-right, below and to the right.
                    // length scans leftward over empty cells with ground below, and height climbs
                    // column i+1 from row j. It has no gap branch, so a stretch ending at a
                    // non-empty cell places nothing.
                    if (!isSelfGround && j < matrixSize.y - 1 && i >= 0 && i < matrixSize.x - 1 && IsGround(level[j + 1].cells[i + 1]) && IsGround(level[j + 1].cells[i]) && IsGround(level[j].cells[i + 1]))
                    {
                        var isBlockToAdd = false;
                        var length = 1;
                        while (i - length >= 0 && IsEmpty(level[j].cells[i - length]) && IsGround(level[j + 1].cells[i - length]))
                        {
                            length++;
                        }
                        if (i - length < 0 || IsEmpty(level[j].cells[i - length]))
                        {
                            isBlockToAdd = true;
                        }

                        if (isBlockToAdd)
                        {
                            var typeToAdd = BlockType.None;
                            var height = 0;
                            while (IsGround(level[j - height].cells[i + 1]))
                            {
                                height++;
                            }
                            if (height >= 1)
                            {
                                // Same size table as the left-hand version: height 3 with length 2
                                // gives BorderCornerTop2x3Right, and pairs not listed leave None.
                                if (height == 2 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x2Right;
                                }
                                else if (height == 2 && length == 3)
                                {
                                    typeToAdd = BlockType.BorderCornerTop3x2Right;
                                }
                                else if (height == 3 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x3Right;
                                }
                                else if (height == 3 && length == 3)
                                {
                                    typeToAdd = BlockType.BorderCornerTop3x3Right;
                                }
                                else if (height == 1 && length == 1)
                                {
                                    typeToAdd = BlockType.BorderCornerTop1x1Right;
                                }

                                else if (height == 2 && length == 4)
                                {
                                    typeToAdd = BlockType.BorderCornerTop4x2Right;
                                }
                                else if (height == 6 && length == 4)
                                {
                                    typeToAdd = BlockType.BorderCornerTop4x6Right;
                                }
                                else if (height == 1 && length == 2)
                                {
                                    typeToAdd = BlockType.BorderCornerTop2x1Right;
                                }

                                else if (height == 3 && length >= 6)
                                {
                                    typeToAdd = BlockType.BorderCornerTop6x3Right;
                                }
                                else if (height >= 4 && length >= 6)
                                {
                                    typeToAdd = BlockType.BorderCornerTop6x4Right;
                                }

                            }
                            if (typeToAdd != BlockType.None)
                            {
                                level[j].cells[i] = (int)typeToAdd;
                                continue;
                            }
                        }
                    }
                    //Inside corners
                    if (!isSelfGround && j > 0 && i > 0 && i < matrixSize.x && IsGround(level[j - 1].cells[i - 1]) && IsGround(level[j - 1].cells[i]) && IsGround(level[j].cells[i - 1]))
                    {
                        // This cell has ground above-left, above and to the left. length counts
                        // empty cells rightward from this one that have ground above. The corner
                        // and gap cases then mirror the ones above, with up and down swapped.
                        var isBlockToAdd = false;
                        var length = 1;
                        while (i + length < matrixSize.x && IsEmpty(level[j].cells[i + length]) && IsGround(level[j - 1].cells[i + length]))
                        {
                            length++;
                        }
                        // Reaching the right edge or an empty cell means the ground above ran out
                        // first, so the corner branch is taken; a non-empty cell at the end sends
                        // it to the gap branch.
                        if (i + length > matrixSize.x - 1 || IsEmpty(level[j].cells[i + length]))
                        {
                            isBlockToAdd = true;
                        }

                        if (isBlockToAdd)
                        {
                            var typeToAdd = BlockType.None;
                            var height = 0;
                            // height counts rows downward from row j while the left column is
                            // ground and this column is empty; stopping on ground in this column
                            // makes the stretch enclosed.
                            while (IsGround(level[j + height].cells[i - 1]) && IsEmpty(level[j + height].cells[i]))
                            {
                                height++;
                            }
                            var isEnclosed = IsGround(level[j + height].cells[i]);
                            if (!isEnclosed)
                            {
                                if (height >= 1)
                                {
                                    if (height == 1 && length == 1)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom1x1Left;
                                    }
                                    else if (height == 2 && length == 1)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom1x2Left;
                                    }
                                    else if (height == 1 && length == 2)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom2x1Left;
                                    }
                                    else if (height == 2 && length == 2)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom2x2Left;
                                    }
                                    else if (height == 2 && length >= 4)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom4x2Left;
                                    }

                                    else if (height == 3 && length == 3)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom3x3Left;
                                    }

                                    else if (height == 3 && length == 6)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom6x3Left;
                                    }

                                    else if (height == 4 && length >= 6)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom6x4Left;
                                    }

                                    else if (height == 2 && length == 3)
                                    {
                                        typeToAdd = BlockType.BorderCornerBottom3x2Left;
                                    }
                                }
                            }
                            else
                            {
                                if (height == 1)
                                {
                                    typeToAdd = BlockType.BorderInsideLeft1x1;
                                }
                            }

                            if (typeToAdd != BlockType.None)
                            {
                                level[j].cells[i] = (int)typeToAdd;
                            }
                        }
                        else
                        {
                            // Gap branch going down: height counts rows from j while columns i-1
                            // and i+length are ground and the cells between them hold no ground.
                            var height = 0;
                            var shouldLoop = true;
                            while (shouldLoop && IsGround(level[j + height].cells[i - 1]) && IsGround(level[j + height].cells[i + length]))
                            {
                                for (int x = 0; x < length; x++)
                                {
                                    if (IsGround(level[j + height].cells[i + x]))
                                    {
                                        shouldLoop = false;
                                        break;
                                    }
                                }
                                if (shouldLoop)
                                {
                                    height++;
                                }
                            }
                            var shouldAddBlock = true;
                            for (int x = 0; x < length; x++)
                            {
                                if (IsGround(level[j + height].cells[i + x]))
                                {
                                    shouldAddBlock = false;
                                    break;
                                }
                            }
                            var typeToAdd = BlockType.None;
                            // Open at the bottom, the piece depends only on length (1, 2 or 4), as
                            // long as height is at least 1. Closed by ground, only square holes of
                            // side 2, 3 or 4 get a piece.
                            if (shouldAddBlock)
                            {
                                if (height >= 1)
                                {
                                    switch (length)
                                    {
                                        case 1: typeToAdd = BlockType.BorderInsideBottom1x1; break;
                                        case 2: typeToAdd = BlockType.BorderInsideBottom2x2; break;
                                        case 4: typeToAdd = BlockType.BorderInsideBottom4x2; break;
                                    }
                                }
                            }
                            else
                            {
                                // Example: a 2 by 2 hole in rows j to j+1 and columns i to i+1,
                                // walled by ground. Every earlier pattern fails for (j, i). length
                                // stops at 2 on the wall at i+2, and rows j and j+1 pass the
                                // climb. Row j+2 has ground between the walls, so shouldAddBlock
                                // is false and BorderInside2x2 is written.
                                if (length == 2 && height == 2)
                                {
                                    typeToAdd = BlockType.BorderInside2x2;
                                }
                                else if (length == 3 && height == 3)
                                {
                                    typeToAdd = BlockType.BorderInside3x3;
                                }
                                else if (length == 4 && height == 4)
                                {
                                    typeToAdd = BlockType.BorderInside4x4;
                                }
                            }
                            if (typeToAdd != BlockType.None)
                            {
                                level[j].cells[i] = (int)typeToAdd;
                            }
                        }
                    }
                }
            }
        }
        // The same array that was passed in, now reshaped.
        return level;
    }
    /// <summary>
    /// Accepts the plain plot code and all nine reshaped variants, so the plot pass and IsGround
    /// both treat a reshaped plot as a plot.
    /// </summary>
    public static bool IsPlaceToBuild(int blockType)
    {
        return blockType == (int)BlockType.PlaceToBuildDoubleCornerLeft
            || blockType == (int)BlockType.PlaceToBuildDoubleCornerRight
            || blockType == (int)BlockType.PlaceToBuildAllCorner
            || blockType == (int)BlockType.PlaceToBuildDoubleCornerBottom
            || blockType == (int)BlockType.PlaceToBuildDoubleCornerTop
            || blockType == (int)BlockType.PlaceToBuildCornerBottomLeft
            || blockType == (int)BlockType.PlaceToBuildCornerBottomRight
            || blockType == (int)BlockType.PlaceToBuildCornerTopLeft
            || blockType == (int)BlockType.PlaceToBuildCornerTopRight
            || blockType == (int)BlockType.PlaceToBuild;
    }
    /// <summary>
    /// Ground for border detection covers green tiles, plots in any shape and grounded roads.
    /// Bridge roads and RoadUnderline are not ground.
    /// </summary>
    static bool IsGround(int blockType)
    {
        return blockType == (int)BlockType.Green
            || blockType == (int)BlockType.GreenLeftGray
            || blockType == (int)BlockType.GreenRightGray
            || blockType == (int)BlockType.GreenLeftGrayRightGray
            || IsPlaceToBuild(blockType)
            || IsGroundedRoads(blockType);
    }
    /// <summary>
    /// Empty covers None plus the codes the border runs may pass over: bridge roads and
    /// RoadUnderline. A cell can be neither ground nor empty, such as a border piece already
    /// written, and such a cell ends the run scans.
    /// </summary>
    static bool IsEmpty(int blockType)
    {
        return blockType == (int)BlockType.None || IsBridgeRoad(blockType) || blockType == (int)BlockType.RoadUnderline;
    }
    /// <summary>
    /// Used by the road pass to decide connections. It includes bridges, so a bridge still links
    /// its neighbours, but excludes RoadUnderline.
    /// </summary>
    static bool IsAnyRoad(int blockType)
    {
        return IsGroundedRoads(blockType) || IsBridgeRoad(blockType);
    }
    /// <summary>
    /// RoadBridgeHorizontal is grouped with the bridge roads. So the road pass treats it as a road
    /// neighbour, and the border pass skips it and clears it like a bridge.
    /// </summary>
    static bool IsBridgeRoad(int blockType)
    {
        return blockType == (int)BlockType.RoadBridge || blockType == (int)BlockType.RoadBridgeVertical
            || blockType == (int)BlockType.RoadBridgeHorizontal;
    }
    /// <summary>
    /// The seven road codes that sit on the ground and that IsGround also counts; bridges are
    /// excluded.
    /// </summary>
    static bool IsGroundedRoads(int blockType)
    {
        return blockType == (int)BlockType.Road || blockType == (int)BlockType.RoadCornerBottomLeft
            || blockType == (int)BlockType.RoadCornerBottomRight
            || blockType == (int)BlockType.RoadCornerTopLeft
            || blockType == (int)BlockType.RoadCornerTopRight
            || blockType == (int)BlockType.RoadVertical
            || blockType == (int)BlockType.RoadHorizontal;
    }
}
