using System.Collections.Generic;
using Xunit;

public class EventManagerTests
{
    private class Payload { public int Value; }

    [Fact]
    public void TypedAndSimpleEventsReachConnectedHandlersInOrderUntilDisconnected()
    {
        var calls = new List<string>();
        System.Action<Payload> first = p => calls.Add("first " + p.Value);
        System.Action<Payload> second = p => calls.Add("second " + p.Value);
        System.Action simple = () => calls.Add("simple");
        EventManager.Connect(first);
        EventManager.Connect(second);
        EventManager.Connect(SimpleEvents.PlayerMoving, simple);

        EventManager.SendEvent(new Payload { Value = 1 });
        EventManager.SendSimpleEvent(SimpleEvents.PlayerMoving);
        EventManager.SendSimpleEvent(SimpleEvents.GiftBought);
        EventManager.Disconnect(first);
        EventManager.Disconnect(SimpleEvents.PlayerMoving, simple);
        EventManager.SendEvent(new Payload { Value = 2 });
        EventManager.SendSimpleEvent(SimpleEvents.PlayerMoving);
        EventManager.Disconnect(second);

        Assert.Equal(new[] { "first 1", "second 1", "simple", "second 2" }, calls);
    }
}
