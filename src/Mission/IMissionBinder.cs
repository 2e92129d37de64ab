/// <summary>
/// Counts one mission target: Bind hooks a TargetStatus to the game events the binder watches,
/// Unbind lets it go, GetText describes the target for the mission panels.
/// </summary>
public interface IMissionBinder
{
    void Bind(Mission.TargetStatus status);

    void Unbind(Mission.TargetStatus status);

    string GetText(Mission.MissionTarget target);
}
