/// <summary>
/// Numbers every kind of map cell in bands: 1 to 5 are base terrain, 10 to 20 are start and end
/// points, 100s are scenery, 200s are towers, and 300 to 410 are shaped tile variants of roads,
/// build places, grass and borders. Every value is set by hand, so adding members never shifts an
/// existing number.
/// </summary>
public enum BlockType
{
    /// <summary>
    /// None is 0, so an unassigned BlockType field or a zeroed array slot reads as None.
    /// </summary>
    None = 0,

    Road = 1,
    PlaceToBuild = 2,
    Green = 3,
    RoadBridge = 4,
    RoadUnderline = 5,

    /// <summary>
    /// There are two start points, 10 and 11, and one end point, 20, so code that walks these keys
    /// has two starts to handle.
    /// </summary>
    StartPoint1 = 10,
    StartPoint2 = 11,

    EndPoint = 20,

    /// <summary>
    /// Scenery occupies 100 to 105 with no gaps.
    /// </summary>
    Tree = 100,
    Stone = 101,
    SmallIsland = 102,
    MediumIsland = 103,
    SmallTree = 104,
    TrainingTarget = 105,

    /// <summary>
    /// In tower values the tens digit picks the family (21 Simple, 22 Big, 23 Frost, 24 Lightning,
    /// 25 Sniper) and the units digit matches the name's number, so TowerBig2 is 222.
    /// </summary>
    TowerSimple1 = 211,
    TowerSimple2 = 212,
    TowerSimple3 = 213,

    TowerBig1 = 221,
    TowerBig2 = 222,
    TowerBig3 = 223,

    /// <summary>
    /// Frost is the only family with a fourth value, 234; the other families stop at 3.
    /// </summary>
    TowerFrost1 = 231,
    TowerFrost2 = 232,
    TowerFrost3 = 233,
    TowerFrost4 = 234,

    TowerLightning1 = 241,
    TowerLightning2 = 242,
    TowerLightning3 = 243,

    TowerSniper1 = 251,
    TowerSniper2 = 252,
    TowerSniper3 = 253,

    /// <summary>
    /// Values 300 to 410 run without gaps, so the next new variant would take 411.
    /// </summary>
    PlaceToBuildCornerTopLeft = 300,
    PlaceToBuildCornerTopRight = 301,
    PlaceToBuildCornerBottomLeft = 302,
    PlaceToBuildCornerBottomRight = 303,

    RoadVertical = 304,
    RoadHorizontal = 305,
    RoadCornerTopLeft = 306,
    RoadCornerTopRight = 307,
    RoadCornerBottomLeft = 308,
    RoadCornerBottomRight = 309,

    RoadBridgeVertical = 310,
    RoadBridgeHorizontal = 311,

    GreenBottomBlue = 312,
    GreenLeftGray = 313,
    GreenRightGray = 314,
    GreenLeftGrayRightGray = 315,
    GreenLeftGrayBottomGray = 316,
    GreenRightGrayBottomGray = 317,

    BorderCornerTop1x1Left = 318,
    BorderCornerTop1x1Right = 319,
    BorderCornerTop2x2Left = 320,
    BorderCornerTop2x2Right = 321,
    BorderCornerBottom2x2Left = 322,
    BorderCornerBottom2x2Right = 323,
    BorderCornerTop3x3Left = 324,
    BorderCornerTop3x3Right = 325,
    BorderCornerTop3x5Left = 326,
    BorderCornerTop3x5Right = 327,
    BorderCornerTop4x2Left = 328,
    BorderCornerTop4x2Right = 329,
    BorderCornerTop6x3Left = 330,
    BorderCornerTop6x3Right = 331,
    BorderCornerTop6x4Left = 332,
    BorderCornerTop6x4Right = 333,
    BorderCornerTop7x3Left = 334,
    BorderCornerTop7x3Right = 335,

    BorderCornerBottom3x3Left = 336,
    BorderCornerBottom3x3Right = 337,
    BorderCornerBottom3x2Left = 338,
    BorderCornerBottom3x2Right = 339,
    BorderCornerBottom1x1Left = 340,
    BorderCornerBottom1x1Right = 341,
    BorderCornerBottom4x2Left = 342,
    BorderCornerBottom4x2Right = 343,
    BorderCornerBottom6x3Left = 344,
    BorderCornerBottom6x3Right = 345,
    BorderCornerBottom6x4Left = 346,
    BorderCornerBottom6x4Right = 347,
    BorderCornerBottom7x3Left = 348,
    BorderCornerBottom7x3Right = 349,

    BorderCornerTop2x1Left = 350,
    BorderCornerTop2x1Right = 351,
    BorderCornerTop1x2Left = 352,
    BorderCornerTop1x2Right = 353,
    BorderMiddle1x2Left = 354,
    BorderMiddle1x2Right = 355,
    BorderMiddle1x3Left = 356,
    BorderMiddle1x3Right = 357,
    BorderMiddle2x4Left = 358,
    BorderMiddle2x4Right = 359,

    BorderCornerBottom2x1Left = 360,
    BorderCornerBottom2x1Right = 361,
    BorderCornerBottom1x2Left = 362,
    BorderCornerBottom1x2Right = 363,

    BorderBottom3x1 = 364,
    BorderBottom4x1 = 365,
    BorderBottom4x2 = 366,
    BorderBottom5x2 = 367,
    BorderBottom6x2 = 368,
    BorderBottom7x2 = 369,
    BorderBottom8x2 = 370,
    BorderBottom9x2 = 371,
    BorderBottom10x2 = 372,

    BorderTop3x1 = 373,
    BorderTop5x2 = 374,
    BorderTop6x2 = 375,
    BorderTop7x2 = 376,
    BorderTop8x2 = 377,
    BorderTop9x2 = 378,
    BorderTop10x2 = 379,

    BorderInside2x2 = 380,
    BorderInside3x3 = 381,
    BorderInside4x4 = 382,
    BorderInsideTop2x2 = 383,
    BorderInsideTop2x3 = 384,
    BorderInsideTop2x4 = 385,
    BorderInsideBottom2x2 = 386,
    BorderInsideBottom4x2 = 387,

    /// <summary>
    /// This pair lists Right (388) before Left (389), while most other pairs give Left the lower
    /// number.
    /// </summary>
    BorderMiddleWithBridge1x3Right = 388,
    BorderMiddleWithBridge1x3Left = 389,

    BorderTopWithBridge3x1 = 390,
    BorderBottomWithBridge3x1 = 391,

    BorderInsideLeft1x1 = 392,
    BorderInsideRight1x1 = 393,
    BorderInsideTop1x1 = 394,
    BorderInsideBottom1x1 = 395,

    /// <summary>
    /// PlaceToBuild variants sit at 300 to 303 and again at 396 to 400, so one range check over
    /// either band alone misses the other.
    /// </summary>
    PlaceToBuildDoubleCornerRight = 396,
    PlaceToBuildDoubleCornerLeft = 397,
    PlaceToBuildDoubleCornerTop = 398,
    PlaceToBuildDoubleCornerBottom = 399,
    PlaceToBuildAllCorner = 400,

    /// <summary>
    /// Border values resume at 401 after the PlaceToBuild band, so a test over 318 to 395 misses
    /// BorderTop2x1 through BorderMiddle2x5Right.
    /// </summary>
    BorderTop2x1 = 401,
    BorderTop4x2 = 402,
    BorderCornerTop2x3Left = 403,
    BorderCornerTop2x3Right = 404,
    BorderCornerTop4x6Left = 405,
    BorderCornerTop4x6Right = 406,

    BorderCornerTop3x2Left = 407,
    BorderCornerTop3x2Right = 408,
    BorderMiddle2x5Left = 409,
    BorderMiddle2x5Right = 410
}
