/*
 * States an equipment unit moves through; Init, being first, is the default.
 */
namespace BRAVANIA.Equipment.States;

public enum EquipmentState
{
    Init,
    Ready,
    Executing,
    Paused,
    Resetting,
    Alarm,
    Disconnected,
}
