/*
 * Subscribes to LanguageChanged through a weak reference, so the subscription does not keep the
 * subscriber alive. The forwarder calls onChanged while the subscriber lives and unhooks itself on
 * the first event after the subscriber is collected; disposing the returned handle unhooks it
 * sooner.
 */
using System;

namespace BRAVANIA.UI.Foundation.Localization;

public static class LocalizationServiceWeakSubscription
{
    public static IDisposable SubscribeLanguageChangedWeak<TSubscriber>(
        this ILocalizationService service,
        TSubscriber subscriber,
        Action<TSubscriber, Language> onChanged)
        where TSubscriber : class
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(onChanged);

        var weakRef = new WeakReference<TSubscriber>(subscriber);
        EventHandler<Language>? forwarder = null;
        // Declared first and assigned afterwards so the lambda can refer to itself when it removes
        // itself.
        forwarder = (_, language) =>
        {
            if (weakRef.TryGetTarget(out var target))
            {
                // The callback receives the target instead of capturing it; a callback that
                // captured the subscriber would hold it strongly and defeat the weak reference.
                onChanged(target, language);
                return;
            }

            service.LanguageChanged -= forwarder;
        };

        service.LanguageChanged += forwarder;
        return new Unsubscriber(service, forwarder);
    }

    private sealed class Unsubscriber : IDisposable
    {
        private ILocalizationService? _service;
        private EventHandler<Language>? _forwarder;

        public Unsubscriber(ILocalizationService service, EventHandler<Language> forwarder)
        {
            _service = service;
            _forwarder = forwarder;
        }

        public void Dispose()
        {
            // Fields are cleared after unhooking, so later Dispose calls do nothing.
            if (_service is not null && _forwarder is not null)
            {
                _service.LanguageChanged -= _forwarder;
                _service = null;
                _forwarder = null;
            }
        }
    }
}
