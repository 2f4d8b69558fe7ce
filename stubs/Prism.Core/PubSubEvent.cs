// Stand-in for Prism's event aggregator events: Prism is not served here. It holds only what the
// library's events need, and really delivers each published payload to every subscriber.
namespace Prism.Events;

public class PubSubEvent<TPayload>
{
    private readonly List<Action<TPayload>> _subscribers = new();

    public void Subscribe(Action<TPayload> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        lock (_subscribers)
        {
            _subscribers.Add(action);
        }
    }

    public void Publish(TPayload payload)
    {
        Action<TPayload>[] subscribers;
        lock (_subscribers)
        {
            subscribers = _subscribers.ToArray();
        }

        foreach (var subscriber in subscribers)
        {
            subscriber(payload);
        }
    }
}
