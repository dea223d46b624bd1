// Stand-in for the NGUI toolkit: UIScrollBar, a progress bar that shows a scroll view's position.
/// <summary>A progress bar whose value is a scroll view's position (0 start, 1 end).</summary>
public class UIScrollBar : UIProgressBar
{
}
