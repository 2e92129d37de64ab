/// <summary>
/// Receives DefaultPUpdate's per-frame call in place of Update.
/// </summary>
public interface IPUpdate
{
    void PUpdate();
}
