/*
 * Declares a Prism event whose publishers and subscribers exchange a UserInfo payload.
 */
using BRAVANIA.Core.Abstractions;
using Prism.Events;

namespace BRAVANIA.UI.Foundation.Events
{
    /// <summary>
    /// Body is empty; publishing and subscribing come entirely from PubSubEvent.
    /// </summary>
    public sealed class LoginStateChangedUiEvent : PubSubEvent<UserInfo>
    {
    }
}
