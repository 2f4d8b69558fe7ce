/*
 * Declares no members; SecuredObservableObject only holds a reference to it.
 */
namespace BRAVANIA.Core.Abstractions;

public interface ISecurityService
{
}
