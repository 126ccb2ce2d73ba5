namespace Mvx2API
{
  /// <summary>
  /// Describes the way we want to connect vertices
  /// </summary>
  public enum MeshIndicesMode
  {
    MIM_PointList = 0,
    MIM_LineList = 1,
    MIM_TriangleList = 2,
    MIM_QuadList = 3
  }
}
