namespace ClipperLib {  

internal enum EdgeSide { esLeft, esRight };
/// <summary>
/// Members are numbered from 0 in declaration order, which matters wherever they are cast to int.
/// </summary>
public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
public enum PolyType { ptSubject, ptClip };
//By far the most widely used winding rules for polygon filling are
//EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
//Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
//see http://glprogramming.com/red/chapter11.html
public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };

public enum JoinType { jtSquare, jtRound, jtMiter };
/// <summary>
/// Two closed variants and three open end caps; EndType_ has a single closed value instead.
/// </summary>
public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
public enum EndType_ { etClosed, etButt, etSquare, etRound };

internal enum Direction { dRightToLeft, dLeftToRight };
}
