/*
 * Declares no named members, so only its default value exists.
 */
namespace BRAVANIA.Core.Models;

public enum PointCategory
{
}
