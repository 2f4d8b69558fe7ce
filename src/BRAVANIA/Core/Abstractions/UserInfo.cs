namespace BRAVANIA.Core.Abstractions;

/// <summary>
/// The current user, carried by the login state event.
/// </summary>
public class UserInfo
{
}
