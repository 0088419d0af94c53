/// <summary>
/// Holds the layouts for a set of puzzle levels as static jagged integer grids, with each cell
/// written as one of the named integer codes declared at the top. Each grid field is a list of
/// rows, and in most grids the rows alternate between eleven and ten cells. The class holds only
/// data and has no methods, so any reader indexes the arrays directly. Several grids reuse rows
/// from others; for example, LevelO and LevelP open with the same five rows, and LevelD2 starts
/// from LevelD's top rows.
/// </summary>
class PuzzleStage
{
    const int A = 1, B = 2, C = 3, D = 4, E = 5, F = 6, G = 7, H = 8, I = 9;
    /// <summary>
    /// These codes run from 14 to 23 in declaration order, not in alphabetical order. No code in
    /// this class uses 10 through 13.
    /// </summary>
    const int q = 14, m = 15, r = 16, s = 17, t = 18, l = 19, u = 20, v = 21, p = 22, o = 23;
    /// <summary>
    /// The codes n1 and n2 continue the sequence at 26 and 27. None of the grids in this class
    /// refers to them.
    /// </summary>
    const int k = 24, n = 25; const int n1 = 26, n2 = 27;
    /// <summary>
    /// The capital letters R through Z take the codes 28 to 36. Z appears in the opening rows of
    /// almost every grid.
    /// </summary>
    const int R = 28, S = 29, T = 30, U = 31, V = 32, W = 33, X = 34, Y = 35, Z = 36;
    public const int LevelCount = 17;


    /// <summary>
    /// The two-row grid follows the usual pattern: the first row has eleven cells and the second
    /// has ten.
    /// </summary>
    public static readonly int[][] LevelA = new int[][] {
        new[] {0,0, A,A,A, Z, A,A,A, 0,0},
        new[] {0,0, B,B,A,A,B,B, 0,0}
    };

    /// <summary>
    /// Making the field readonly fixes only the outer array reference. The cell values can still be
    /// written, and because the arrays are shared through static fields, every reader sees any such
    /// write.
    /// </summary>
    public static readonly int[][] LevelB = new int[][] {
        new[] {0,0, A,A,E, Z, E,A,A, 0,0},
        new[] {0,A, C,C,E,E,C,C,A, 0},
        new[] {0,A,A,E,E,E,E,E,A,A, 0},
        new[] {0,D,D,D,D,D,D,D,D, 0},
        new[] {0,B,B,0,0,0,0,0,A,A, 0},
        new[] {0,B,0,0,0,0,0,0,A, 0},
        new[] {0,B,B,0,0,0,0,0,A,A, 0},
        new[] {0,C,C,C,C,C,C,C,C, 0},
        new[] {0,0,0,D,D,D,D,D, 0,0,0},
        new[] {E,E,E,E,E,E,E,E,E,E},
        new[] {E,E,E,E,E,E,E,E,E,E,E},
        new[] {D,D,D,D,D,D,D,D,D,D},
        new[] {0,0,B,B,C,C,A,A,A,A,C},
        new[] {0,0,B,B,C,C,C,C,C,C},
        new[] {A,A,A,B,B,C,C,A,A,A,A},
        new[] {A,A,A,0,0,0,0,A,A,A},
        new[] {A,A,0,0,0,0,0,0,0,A,A},
        new[] {A,A,0,0,0,0,0,0,A,A}
    };

    /// <summary>
    /// The rows are padded with zeros to the usual width, but the row lengths do not alternate
    /// strictly; rows 3 and 4, for example, both have ten cells. The final row ends with a trailing
    /// comma, which C# allows in array initializers.
    /// </summary>
    public static readonly int[][] LevelC = new int[][] {
        new[] {Z,A,A,0,0,0,0,0,0,0,0},
        new[] {A,A,0,0,0,0,0,0,0,0},
        new[] {A,A,B,0,0,0,0,0,0,0,0},
        new[] {B,B,0,0,0,0,0,0,0,0},
        new[] {B,B,0,0,0,0,0,0,0,0,0},
        new[] {B,C,C,0,0,0,0,0,0,0},
        new[] {C,C,C,0,0,0,0,0,0,0,0},
        new[] {C,C,A,A,A,A,A,A,A,A},
        new[] {B,B,A,0,0,0,0,0,0,0,0},
        new[] {B,B,A,0,0,0,0,0,0,0},
        new[] {B,B,A,0,0,0,0,0,0,0,0},
        new[] {C,C,A,0,0,0,0,0,0,0},
        new[] {C,C,A,A,A,A,A,A,A,A,A},
        new[] {C,C,C,C,C,C,C,0,0,0},
        new[] {B,B,D,D,0,0,0,0,0,0,0},
        new[] {B,B,D,D,0,0,0,0,0,0},
        new[] {B,B,D,D,0,0,0,0,0,0,0},
        new[] {B,B,D,D,0,0,0,0,0,0},
        new[] {B,B,D,D,0,0,0,0,0,0,0},
    };

    /// <summary>
    /// Besides the letter codes, the top-right cell holds W and row 8 ends with X.
    /// </summary>
    public static readonly int[][] LevelD = new int[][] {
        new[] {A, Z, A, 0, B, 0, C, D, 0, B, W},
        new[] {A,A, 0, B, 0, C, 0, D, 0, B},
        new[] {B,B, B, B, 0, C, 0, 0, D, B, 0},
        new[] {0,0, 0, C, C, 0, 0, 0, D, D},
        new[] {C, C, C, C, C, 0, 0, 0, A, A, 0},
        new[] {0,0, 0, A, A, A, A, A, 0,0},
        new[] {B, B, B, B, 0, 0, 0, 0, 0, 0, 0},
        new[] {0,0, D, D, D, D, D, D, D, D},
        new[] {A,A, A, A, A, A, A, A, A, A, X},
        new[] {0,0, C, C, C, C, 0, D, 0, B},
        new[] {0,0, C, B, B, B, 0, D, 0,0, B},
        new[] {0,0, C, A, A, B, C, 0,0, D},
        new[] {0,0, D, D, D, C, C, C, C, D,0},
        new[] {0, A, 0, B, A, A, C, C, 0, D},
        new[] {0, A, 0,0, B, B, 0,0, 0,0, D},
        new[] {A,A, A, A, 0, C, C, C, C, C},
        new[] {0, B, 0,0, 0, B, 0,0, 0, A, B},
        new[] {0, B, B, B, B, 0,0, 0,0, A}
    };

    /// <summary>
    /// The five rows are LevelD's first five rows with a few cells changed. U, T, V and R replace
    /// cells in rows 0 to 2, and row 4 ends with 0 and S where LevelD has A and A.
    /// </summary>
    public static readonly int[][] LevelD2 = new int[][] {
        new[] {A, Z, A,U, B, 0, C, D, 0, R, W},
        new[] {A,A, 0, B, 0, C, T, D, 0, B},
        new[] {B,B, B, B, V, C, 0, 0, D, B, 0},
        new[] {0,0, 0, C, C, 0, 0, 0, D, D},
        new[] {C, C, C, C, C, 0, 0, 0, 0, S, 0},
    };

    /// <summary>
    /// Each row runs through A to E in order, starting at a different letter. Row 0 breaks the
    /// cycle once, with Z in its centre cell.
    /// </summary>
    public static readonly int[][] LevelE = new int[][] {
        new[] {A, B, C, D, E, Z, B, C, D, E, A},
        new[] {C, D, E, A, B, C, D, E, A, B},
        new[] {D, E, A, B, C, D, E, A, B, C, D},
        new[] {A, B, C, D, E, A, B, C, D, E},
    };

    /// <summary>
    /// The trailing comments give each row's index. Row 0 has W at its start and X at its end, and
    /// q is scattered through rows 1 and 4.
    /// </summary>
    public static readonly int[][] LevelF = new int[][] {
        new[] {W, A,   A,    A, Z,  Z,     B,    B,    B,    B, X},  //0
        new[] {0,  q,    A, Z,  Z,     Z,     B, q,    0,    0},  //1
        new[] {0,  0,    0,    A, Z,  Z,     B,    0,    0,    0, 0},  //2
        new[] {C,  C,    C,    C, C,  C,     C,    C,    C,    C},  //3
        new[] {0,  q,    q,    0, 0,  q,     0,    0,    q, q, 0},  //4
    };

    /// <summary>
    /// The expression new int[10] creates a final row of ten cells, every one of them zero.
    /// </summary>
    public static readonly int[][] LevelG = new int[][] {
        new[] {A, A, C, C, C, C, C, C, Z, Z, 0},
        new[] {A, A, C, C, B, B, B, Z, Z, Z},
        new[] {r, r, r, r, r, r, r, r, Z, Z, 0},
        new[] {0, r, r, 0, 0, r, r, 0, 0, 0},
        new[] {r, r, r, r, r, r, r, r, r, r, r},
        new int[10]
    };

    /// <summary>
    /// Below the top two rows, the grid repeats a three-row motif for C, A, D and then B. Row 10
    /// also places s between the B cells.
    /// </summary>
    public static readonly int[][] LevelH = new int[][] {
        new [] {B,B,B,B, E, Z, E,B,B,B,B},
        new [] {0,0, C,C, E,E, C,C, 0,0},
        new [] {0,0, C,0, C,0, C,0, C,0,0},
        new [] {0,0, C,C,0,0, C,C,0,0},
        new [] {0,0, A,0, A,0, A,0, A,0,0},
        new [] {0,0, A,A,0,0, A,A,0,0},
        new [] {0,0, A,0, A,0, A,0, A,0,0},
        new [] {0,0, D,D,0,0, D,D,0,0},
        new [] {0,0, D,0, D,0, D,0, D,0,0},
        new [] {0,0, D,D,0,0, D,D,0,0},
        new [] {0,0, B,0, B, s, B,0, B,0,0},
        new [] {0,0, B,B,0,0, B,B,0,0},
        new [] {0,0, B,0, B,0, B,0, B,0,0},
    };

    public static readonly int[][] LevelI = new int[][] {
        new[] {B,B,B,B, E, Z, E,B,B,B,B},
        new[] {0, t, C,C, E,E, C,C, t, 0},
        new[] {0,0, C, q, A,A,A,A, C, 0,0},
        new[] {0,0, A, t, t,t,t, A, 0,0},
        new[] {0,0, 0, A, A, A, A, q,0,0,0},
        new[] {0,0, q, q, 0, q, q, q, q, q},
        new[] {0,0, q, t, B, 0,0,0, A, A, 0},
        new[] {0,0, B, t, o, 0,0, A, t, A},
        new[] {0,0, 0, o, o, 0,0, 0, A, A, 0},
    };

    /// <summary>
    /// With only three rows, this is one of the shortest grids. Its last row holds three u cells.
    /// </summary>
    public static readonly int[][] LevelJ = new int[][] {
        new[] {B,B,B,B, E, Z, E,B,B,B,B},
        new[] {0, C,C,C, E,E, C,C,C, 0},
        new[] {0,0, u,u,u,0,0,0,0,0,0},
    };

    /// <summary>
    /// Rows 4 and 6 are filled almost entirely with q, and each contains a single v at a different
    /// position.
    /// </summary>
    public static readonly int[][] LevelK = new int[][] {
        new[] {0,0,0,0,0, E, Z,Z, 0,0,0},
        new[] {0,0,0,0,E,  Z, Z, Z, 0,0},
        new[] {B,B,B,B,B,  E, Z, Z,0,0,0},
        new[] {0,B,0,0,0,0,0,0,0,0},
        new[] {q,v,q,q,q,q,q,q,q,q,q},
        new[] {0,0,0,0,0,0,0,A,A,0},
        new[] {q,q,q,q,q,q,q,q,v,q,q},
    };

    /// <summary>
    /// Only the first two rows carry X, Y and W near their right edge. The bottom row mixes q and
    /// p.
    /// </summary>
    public static readonly int[][] LevelL = new int[][] {
        new[] {0,0,0,E,  Z, Z, E,0,0,X,Y},
        new[] {0,0,E,Z, Z, Z,E,0,0,W},
        new[] {B,B,B,E,  Z, Z, E,A,A,A,A},
        new[] {0,B,0,0,0,0,0,0,0,0},
        new[] {B,B,B,E,  E, E, E,E,E,0,0},
        new[] {q,0,q,p,q,p,q,p, 0,0}
    };

    public static readonly int[][] LevelM = new int[][] {
        new[] {0,0,0,E,  Z, Z,D,0,0,0,0},
        new[] {0,0,E,E,  Z, D, D, 0,0,0},
        new[] {B,B,B,E,E,D,D,A,A,A,A},
        new[] {0,B,0,C,C,C,0,0,A,0},
        new[] {B,B,B,E,o,o,E,E,E,A,0},
        new[] {o,0,o,0,0,0,0,o,0,o}
    };

    /// <summary>
    /// The n cells form a cluster in the centre of rows 4 to 6.
    /// </summary>
    public static readonly int[][] LevelN = new int[][] {
        new[] {0,0,0,E,  Z, Z, E,0,0,0,0},
        new[] {0,0,E,Z, Z, Z,E,0,0,0},
        new[] {B,B,B,E,  Z, Z, E,A,A,A,A},
        new[] {0,0,0,0,C,0,0,0,0,0},
        new[] {0,B,B,B,n,n,E,E,E,0,0},
        new[] {0,C,C,n,n,n,D,D,0,0},
        new[] {0,B,B,B,n,n,E,E,E,0,0}
    };

    public static readonly int[][] LevelO = new int[][] {
        new[] {0,0,0,E,  A, A, E,0,0,0,0},
        new[] {0,0,E,Z, A,Z,E,0,0,0},
        new[] {B,B,B,E,  Z, Z, E,A,A,A,A},
        new[] {0,0,0,C,C,C,0,0,0,0},
        new[] {0,B,B,B,A,A,E,E,E,0,0},
        new[] {0,C,C,B,A,E,D,t,m,0},
        new[] {0,m,m,C,C,E,E,m,m,0,0},
        new[] {0,0,0,m,0,0,0,0,0,0}
    };

    /// <summary>
    /// The first five rows match LevelO. From row 5 on, l takes the place of LevelO's m.
    /// </summary>
    public static readonly int[][] LevelP = new int[][] {
        new[] {0,0,0,E,  A, A, E,0,0,0,0},
        new[] {0,0,E,Z, A,Z,E,0,0,0},
        new[] {B,B,B,E,  Z, Z, E,A,A,A,A},
        new[] {0,0,0,C,C,C,0,0,0,0},
        new[] {0,B,B,B,A,A,E,E,E,0,0},
        new[] {0,l,C,B,A,E,D,l,0,0},
        new[] {0,0,0,C,C,E,E,0,0,0,0},
        new[] {0,0,0,l,l,l,0,0,0,0}
    };

    /// <summary>
    /// Only rows 0 to 2 match LevelO and LevelP. The lower rows place k around their edges, with t
    /// in row 4.
    /// </summary>
    public static readonly int[][] LevelQ = new int[][] {
        new[] {0,0,0,E,  A, A, E,0,0,0,0},
        new[] {0,0,E,Z, A,Z,E,0,0,0},
        new[] {B,B,B,E,  Z, Z, E,A,A,A,A},
        new[] {0,0,0,C,C,C,C,B,B,C},
        new[] {k,B,B,B,A,A,E,k,t,k,0},
        new[] {0,0,C,B,A,E,D,B,B,0},
        new[] {0,0,0,C,C,E,E,0,0,0,0},
        new[] {0,0,k,k,0,k,k,0,0,0}
    };
}
