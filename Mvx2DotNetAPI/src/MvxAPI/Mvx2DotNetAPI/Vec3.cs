/*
 * Three-float vector with sequential layout and no padding, matching a packed native struct.
 */
using System.Runtime.InteropServices;

namespace Mvx2API
{
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct Vec3
  {
    public float x;
    public float y;
    public float z;
  }

}
