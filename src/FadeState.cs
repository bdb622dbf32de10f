/// <summary>
/// Whether a block was last faded in or out (Block.FadeState).
/// </summary>
public enum FadeState
{
    In, Out
}
