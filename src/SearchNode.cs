namespace SacculusStrategy
{
  /// <summary>
  /// Struct NodeDiagonal
  /// Diagonal node and according multiplier. Only used to emulate two-dimensional array heh.
  /// </summary>
  public struct NodeDiagonal
  {
    public Node N;
    public float Multiplier;

    public NodeDiagonal(Node n, float m)
    {
      this.N = n;
      this.Multiplier = m;
    }
  }

  /// <summary>
  /// SearchedNode class
  /// </summary>
  public class SearchedNode
  {
    public Node N;
    public bool Diagonal;

    public SearchedNode(Node n, bool diagonal)
    {
      this.N = n;
      this.Diagonal = diagonal;
    }
  }
}
