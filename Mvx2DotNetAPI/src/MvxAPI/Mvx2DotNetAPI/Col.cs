/*
 * Four-byte RGBA colour with sequential layout and no padding, so it matches a packed native
 * struct byte for byte.
 */
using System.Runtime.InteropServices;

namespace Mvx2API
{
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct Col
  {
    public byte r;
    public byte g;
    public byte b;
    public byte a;
  }

}
