/*
 * Exercises the library's helpers outside the simulation data view model by acting on small
 * fixture objects and asserting on what comes back. Header, Mode and Pair used here are declared
 * in SimulationDataTests.cs in the same namespace. Registrations in DynamicPropertyCache change
 * how TypeDescriptor describes a type or object for the whole process, so the test that adds them
 * releases each one and uses types no other test touches.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DaldeDor.Common.Models;
using DaldeDor.Interfaces;
using DaldeDor.UI.Converters;
using DaldeDor.UI.Descriptors.Dynamic;
using DaldeDor.UI.Extensions;
using DaldeDor.UI.Views.Monitoring.Rules;

namespace DaldeDor.UI.Tests;

/// <summary>
/// Lets a channel name and any object be handed to a monitoring rule as an IMonitoringSample.
/// </summary>
public record MonitoringSample(string Channel, object Sample) : IMonitoringSample;

/// <summary>
/// Holds a nested object and a 1 by 2 array of nested objects, so the type path gets both named and
/// indexed children.
/// </summary>
public class Fleet
{
    public Header Lead { get; set; } = new();
    public Header[,] Units { get; set; } = { { new(), new() } };
}

/// <summary>Only the extra-properties test uses these, since it changes how the type is described.</summary>
public class ExtendedByType
{
    public int Value { get; set; }
}

public class ExtendedByInstance
{
    public int Value { get; set; }
}

/// <summary>
/// A byte-backed enum, so the converter's number is checked for an underlying type other than int.
/// </summary>
public enum Level : byte
{
    Low,
    High
}

/// <summary>
/// Next can point back at the node itself to form a cycle, and Items is a List, whose indexer must
/// not be taken for a member.
/// </summary>
public class Node
{
    public Node? Next { get; set; }
    public List<Header> Items { get; set; } = [new()];
}

public class LibraryTests
{
    [Fact]
    public void ListUpdate_MakesTheSameListMatchTheTarget()
    {
        // Update must change this collection in place; the handler counts the change events it
        // raises, and at least one is expected.
        var stats = new ObservableCollection<int> { 1, 2, 3, 4, 5 };
        var changes = 0;
        stats.CollectionChanged += (_, _) => changes++;

        // Going from five items to two, then from two to three, covers both shrinking and growing.
        stats.Update(new List<int> { 7, 8 });
        Assert.Equal([7, 8], stats);
        stats.Update(new[] { 1, 2, 3 });
        Assert.Equal([1, 2, 3], stats);
        Assert.True(changes > 0);

        // A null target empties the collection, and so does an empty list after an item is added
        // back.
        stats.Update((int[]?)null);
        Assert.Empty(stats);
        stats.Add(4);
        stats.Update(new List<int>());
        Assert.Empty(stats);
    }

    [Fact]
    public void GetSendSW_ReadsTheSamplesSendSW()
    {
        // The sample parameter is dynamic, so the call is made with the plain Header and with the
        // DynamicItem wrapping it; both must give 12.
        ITypeUtil typeUtil = new TypeUtil();
        var header = new Header { SendSW = 12 };

        Assert.Equal(12, typeUtil.GetSendSW(header));
        Assert.Equal(12, typeUtil.GetSendSW(DynamicItem.GetInstance(header)!));
    }

    [Fact]
    public void DynamicItemLoad_ReadsAndWritesTheLoadedObject()
    {
        var item = new DynamicItem(new Header { SendSW = 1 });

        // The JSON gives the wrapped Header SendSW 8 and Size 3; the row must then read 8, and
        // writing 9 must land in the Header that Source still holds.
        item.Load("{\"SendSW\":8,\"Size\":3}");
        var row = item.GetProperties()["SendSW"]!;
        Assert.Equal(8, row.GetValue(item));
        row.SetValue(item, 9);

        Assert.Equal(9, ((Header)item.Source!).SendSW);
    }

    [Fact]
    public void AbsoluteErrorValidator_FailsNamingChannelAndType()
    {
        // A Header sample on channel CH7 is expected to fail, with the error text beginning with
        // the channel and then the type's name.
        var result = new AbsoluteErrorValidator().Validate(new MonitoringSample("CH7", new Header()));

        Assert.False(result.IsValid);
        Assert.StartsWith("CH7 Header ", result.Error);
    }

    [Fact]
    public void EnumTypeConverter_ShowsDescriptionsOrNameAndNumber()
    {
        // Auto has a Description, so it shows as that text; Manual has none, so it shows as name
        // and value, "Manual(1)". Both forms convert back, while a non-string 1 gives null.
        var converter = new EnumTypeConverter(typeof(Mode));

        Assert.Equal("Automatic mode", converter.ConvertToString(Mode.Auto));
        Assert.Equal("Manual(1)", converter.ConvertToString(Mode.Manual));
        Assert.Equal(Mode.Auto, converter.ConvertFromString("Automatic mode"));
        Assert.Equal(Mode.Manual, converter.ConvertFromString("Manual"));
        Assert.Null(converter.ConvertFrom(null, null, 1));
        Assert.Equal("High(1)", new EnumTypeConverter(typeof(Level)).ConvertToString(Level.High));
    }

    [Fact]
    public void AddedProperties_WorkUntilReleased()
    {
        var byType = new ExtendedByType { Value = 4 };
        // A property registered for the type applies to every ExtendedByType: Twice reads Value 4
        // as 8, and writing 20 stores 20 / 2 = 10. After Release the type no longer lists it.
        DynamicPropertyCache.Get(typeof(ExtendedByType)).Properties.Add(
            DynamicPropertyManager.CreateProperty<ExtendedByType, int>("Twice", e => e.Value * 2, (e, v) => e.Value = v / 2));
        var twice = TypeDescriptor.GetProperties(byType)["Twice"]!;
        Assert.Equal(8, twice.GetValue(byType));
        twice.SetValue(byType, 20);
        Assert.Equal(10, byType.Value);
        Assert.True(DynamicPropertyCache.Release(typeof(ExtendedByType)));
        Assert.Null(TypeDescriptor.GetProperties(byType)["Twice"]);

        var byInstance = new ExtendedByInstance { Value = 3 };
        // Registered for this one instance with no setter, so Label is read-only, another
        // ExtendedByInstance does not see it, and a second Release returns false.
        DynamicPropertyCache.Get(byInstance, manager => manager.Properties.Add(
            DynamicPropertyManager.CreateProperty<ExtendedByInstance, string>("Label", e => $"#{e.Value}")));
        var label = TypeDescriptor.GetProperties(byInstance)["Label"]!;
        Assert.Equal("#3", label.GetValue(byInstance));
        Assert.True(label.IsReadOnly);
        Assert.Null(TypeDescriptor.GetProperties(new ExtendedByInstance())["Label"]);
        Assert.True(DynamicPropertyCache.Release(byInstance));
        Assert.Null(TypeDescriptor.GetProperties(byInstance)["Label"]);
        Assert.False(DynamicPropertyCache.Release(byInstance));
        Assert.True(DynamicPropertyManager.CreateProperty<ExtendedByInstance>("Raw", typeof(int), e => e.Value, null).IsReadOnly);

        // An equal but distinct object gets its own properties.
        var first = new Pair();
        // Pair is a record, so first and twin are equal by value; only twin gets Next, which reads
        // Left 0 + 1 = 1, while first, registered with no properties, has none.
        var twin = new Pair();
        DynamicPropertyCache.Get(first, _ => { });
        DynamicPropertyCache.Get(twin, manager => manager.Properties.Add(
            DynamicPropertyManager.CreateProperty<Pair, int>("Next", p => p.Left + 1)));
        Assert.Equal(1, TypeDescriptor.GetProperties(twin)["Next"]!.GetValue(twin));
        Assert.Null(TypeDescriptor.GetProperties(first)["Next"]);
    }

    [Fact]
    public async Task TypePath_PutsEachNodeUnderItsParent()
    {
        // Top-level keys follow Fleet's members; each child's Parent is the dictionary it sits in,
        // and PropertyPath joins the names with dots.
        var paths = TypeInspector.GetTypePath(new Fleet());

        Assert.Equal(["Lead", "Units"], paths.Keys);
        var lead = paths["Lead"];
        Assert.Equal("Lead.SendSW", lead.Childrens["SendSW"].PropertyPath);
        Assert.Same(lead.Childrens, lead.Childrens["SendSW"].Parent);

        var units = paths["Units"];
        // Units is 1 by 2, so its children are [0,0] and [0,1]; each keeps the Indices that reach
        // its element, and its members, such as the primitive Size, continue the path.
        Assert.Equal(["[0,0]", "[0,1]"], units.Childrens.Keys);
        var unit = units.Childrens["[0,1]"];
        Assert.Equal("Units.[0,1]", unit.PropertyPath);
        Assert.Equal([0, 1], unit.Indices!);
        Assert.Same(units.Childrens, unit.Parent);
        Assert.Equal("Units.[0,1].Size", unit.Childrens["Size"].PropertyPath);
        Assert.True(unit.Childrens["Size"].isPrimitve);

        // A reference back to an object being walked is listed but not walked again; indexers are no members.
        var node = new Node();
        node.Next = node;
        // Runs on a worker with a 10 second limit, so a walk that loops on the cycle fails the
        // test instead of hanging it. Items lists only the List's own properties, Capacity and
        // Count.
        paths = await Task.Run(() => TypeInspector.GetTypePath(node)).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Empty(paths["Next"].Childrens);
        Assert.Equal(["Capacity", "Count"], paths["Items"].Childrens.Keys.Order());
    }
}
