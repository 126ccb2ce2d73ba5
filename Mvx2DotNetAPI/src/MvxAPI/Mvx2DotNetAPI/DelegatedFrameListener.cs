/*
 * Adapts a plain delegate to the abstract FrameListener by calling the delegate given at
 * construction with each processed frame.
 */
namespace Mvx2API
{
  public class DelegatedFrameListener : Mvx2API.FrameListener
  {
    public delegate void OnFrameProcessedDelegate(Frame frame);

    private OnFrameProcessedDelegate m_frameListenerDelegate;

    public DelegatedFrameListener(OnFrameProcessedDelegate frameListenerDelegate)
    {
      // Stored without a check; a null delegate throws when the first frame arrives.
      this.m_frameListenerDelegate = frameListenerDelegate;
    }

    protected override void OnFrameProcessed(Frame frame)
    {
      this.m_frameListenerDelegate(frame);
    }
  };
}
