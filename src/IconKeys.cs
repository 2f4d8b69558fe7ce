/*
 * Gives each icon a string key as a public constant whose value repeats its own identifier, so
 * callers refer to icons by checked names rather than loose literals. The keys are grouped by use,
 * from actions and navigation through objects, capabilities, automation and reliability to utility
 * and status icons. Nothing here resolves a key; it only names them.
 */
using System;

namespace BRAVANIA.UI.Foundation;

/// <summary>
/// Being const, every value is inlined into calling assemblies at compile time, so changing a value
/// needs those callers rebuilt. Inside this class the simple name Math means the key below, not
/// System.Math, which must be written in full here.
/// </summary>
public static class IconKeys
{
    // Action
    public const string Play = "Play";
    /// <summary>
    /// Because each value equals its identifier, nameof(IconKeys.Pause) and IconKeys.Pause both
    /// give "Pause"; new keys should follow this so the two spellings never diverge.
    /// </summary>
    public const string Pause = "Pause";
    public const string Stop = "Stop";
    public const string Reset = "Reset";
    public const string Check = "Check";
    public const string Close = "Close";
    public const string Send = "Send";
    public const string Receive = "Receive";
    public const string Trash = "Trash";
    public const string Plus = "Plus";
    public const string FilePlus = "FilePlus";
    public const string Search = "Search";
    public const string Filter = "Filter";

    // Navigation
    public const string Home = "Home";
    public const string ArrowLeft = "ArrowLeft";
    public const string ArrowRight = "ArrowRight";
    public const string ArrowUp = "ArrowUp";
    public const string ArrowDown = "ArrowDown";
    public const string FastForward = "FastForward";
    public const string StepForward = "StepForward";
    public const string Loop = "Loop";

    // Object
    public const string Factory = "Factory";
    public const string Target = "Target";
    public const string Plug = "Plug";
    public const string User = "User";
    public const string Document = "Document";
    public const string FolderOpen = "FolderOpen";
    public const string Frame = "Frame";
    public const string Package = "Package";
    public const string Robot = "Robot";
    public const string Vacuum = "Vacuum";
    public const string Camera = "Camera";
    public const string Shield = "Shield";

    // Capability
    public const string Location = "Location";
    public const string Image = "Image";
    public const string Measure = "Measure";
    public const string Motion = "Motion";
    public const string Power = "Power";
    public const string Comm = "Comm";
    public const string Trajectory = "Trajectory";
    public const string Control = "Control";
    public const string Data = "Data";
    public const string Variable = "Variable";
    public const string Link = "Link";

    // Automation
    public const string Flow = "Flow";
    public const string Process = "Process";
    public const string Wait = "Wait";
    public const string Script = "Script";
    public const string Vision = "Vision";
    public const string Recipe = "Recipe";
    public const string Parallel = "Parallel";
    public const string Branch = "Branch";
    public const string Function = "Function";

    // Reliability
    public const string Alarm = "Alarm";
    public const string SignalTower = "SignalTower";
    public const string Timer = "Timer";
    public const string Threshold = "Threshold";
    public const string ScanSearch = "ScanSearch";

    // Utility
    public const string Math = "Math";
    public const string Point = "Point";
    public const string Compare = "Compare";
    public const string Debug = "Debug";
    public const string Calendar = "Calendar";

    // Status / UI
    public const string Bell = "Bell";
    public const string Auto = "Auto";
    public const string Edit = "Edit";
    public const string Save = "Save";
    public const string Settings = "Settings";
    public const string Info = "Info";
    public const string Help = "Help";
    public const string Language = "Language";
    /// <summary>
    /// Light here is an icon key string and is unrelated to ThemeColorMode.Light; Sun and Moon are
    /// separate keys.
    /// </summary>
    public const string Light = "Light";
    public const string Sun = "Sun";
    public const string Moon = "Moon";
    public const string EllipsisVertical = "EllipsisVertical";
    public const string Message = "Message";
    public const string Join = "Join";
    public const string Gas = "Gas";
    /// <summary>
    /// Identifiers in a class are unique and each value copies its identifier, so no two keys share
    /// a string.
    /// </summary>
    public const string Rocket = "Rocket";
}
