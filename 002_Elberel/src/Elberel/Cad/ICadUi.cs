namespace ElbeRel.Cad;

/// <summary>
/// Small UI contract reused by tools that need prompts/messages without
/// exposing Windows Forms controls.
/// </summary>
public interface ICadUi
{
    void Info(string message);
    void Warning(string message);
    void Error(string message);
    bool YesNo(string message);
}
