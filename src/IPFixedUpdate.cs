/// <summary>
/// Receives DefaultPUpdate's per-fixed-step call in place of FixedUpdate.
/// </summary>
public interface IPFixedUpdate
{
    void PFixedUpdate();
}
