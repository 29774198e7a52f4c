/// <summary>
/// Raised by the main window once it has shown a list; from then on a poll that brings no new
/// draw no longer counts as a success.
/// </summary>
public class ProgressGate
{
    public bool listShown = false;

    public bool IsListShown()
    {
        return listShown;
    }
}
