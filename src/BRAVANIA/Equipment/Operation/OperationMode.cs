/*
 * Declares no named members, so only its default value exists.
 */
namespace BRAVANIA.Equipment.Operation;

public enum OperationMode
{
}
