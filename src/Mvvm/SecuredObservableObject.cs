using BRAVANIA.Core.Abstractions;

namespace BRAVANIA.UI.Foundation.Mvvm;

/// <summary>
/// Observable base that keeps the security, audit and message services handed to it.
/// </summary>
public abstract class SecuredObservableObject : ObservableObject
{
    protected SecuredObservableObject(
        ISecurityService? securityService = null,
        ISecurityAuditService? auditService = null,
        IMessageDialogService? messageDialogService = null)
    {
        SecurityService = securityService;
        AuditService = auditService;
        MessageDialogService = messageDialogService;
    }

    protected ISecurityService? SecurityService { get; }

    protected ISecurityAuditService? AuditService { get; }

    protected IMessageDialogService? MessageDialogService { get; }
}
