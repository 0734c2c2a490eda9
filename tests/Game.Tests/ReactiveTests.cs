/*
 * Checks the reactive core and the save helpers. A Cell hands its current value to a new binder
 * and then each change, skipping a repeated value, until the connection is disposed. A Stream
 * reaches each listener until that listener's handle is disposed. Two generators with the same
 * seed draw alike, and one read back from JSON continues where it was. The save converters bring
 * back a base-typed list holding a derived item, and a dictionary keyed by an enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// The rules the reactive core, the seeded generator and the save converters give the game.
/// </summary>
public class ReactiveTests
{
	[Fact]
	public void CellTellsChangesUntilDisposed()
	{
		var cell = new Cell<int>(1);
		var heard = new List<int>();
		// Binding hands over the current value 1 at once, so heard starts as [1].
		var connection = cell.Bind(heard.Add);
		cell.value = 2;
		// Assigning the same value again must not notify; otherwise heard would hold a second 2.
		cell.value = 2;
		connection.Dispose();
		// After Dispose the cell still takes the value, it just no longer tells heard.
		cell.value = 3;
		Assert.Equal(new[] { 1, 2 }, heard);
		Assert.Equal(3, cell.value);
	}

	[Fact]
	public void StreamReachesEveryListener()
	{
		var stream = new Stream<string>();
		var first = new List<string>();
		var second = new List<string>();
		stream.Listen(first.Add);
		var stop = stream.Listen(second.Add);
		stream.Send("a");
		// Disposing one listener's handle leaves the other listener subscribed.
		stop.Dispose();
		stream.Send("b");
		Assert.Equal(new[] { "a", "b" }, first);
		Assert.Equal(new[] { "a" }, second);
	}

	[Fact]
	public void SameSeedGivesSameDraws()
	{
		var a = new Utils.RandomGenerator(42, "a");
		// The second argument differs, yet the draws must match, so only the seed decides the
		// sequence.
		var b = new Utils.RandomGenerator(42, "b");
		var drawsA = Enumerable.Range(0, 20).Select(_ => a.Range(0, 1000)).ToList();
		Assert.Equal(drawsA, Enumerable.Range(0, 20).Select(_ => b.Range(0, 1000)).ToList());
		// A generator read back from the save goes on exactly where the saved one was.
		var restored = JsonConvert.DeserializeObject<Utils.RandomGenerator>(JsonConvert.SerializeObject(a));
		Assert.Equal(a.InternalSample(), restored.InternalSample());
	}

	[TypeRequired]
	public class Shape
	{
		public string id;
	}

	public class Circle : Shape
	{
		public float radius;
	}

	public class Holder
	{
		public List<Shape> shapes = new List<Shape>();
		public Dictionary<CollorType, int> perColor = new Dictionary<CollorType, int>();
	}

	[Fact]
	public void ConvertersRoundTripDerivedListAndEnumKeys()
	{
		var holder = new Holder();
		holder.shapes.Add(new Shape { id = "plain" });
		holder.shapes.Add(new Circle { id = "round", radius = 2.5f });
		holder.perColor[CollorType.Blue] = 3;
		holder.perColor[CollorType.Red] = 1;
		// Write and read settings differ only in the derived-type converter; both carry the
		// enum-key dictionary converter.
		var write = new JsonSerializerSettings { Converters = { new DictionaryWithSpecialEnumKeyConverter(), new DerivedTypeConverterWrite() } };
		var read = new JsonSerializerSettings { Converters = { new DictionaryWithSpecialEnumKeyConverter(), new DerivedTypeConverterRead() } };
		var json = JsonConvert.SerializeObject(holder, write);
		var back = JsonConvert.DeserializeObject<Holder>(json, read);
		// The plain Shape must come back as a Shape, not as a Circle.
		Assert.IsType<Shape>(back.shapes[0]);
		var circle = Assert.IsType<Circle>(back.shapes[1]);
		Assert.Equal(2.5f, circle.radius);
		Assert.Equal("round", circle.id);
		Assert.Equal(3, back.perColor[CollorType.Blue]);
		Assert.Equal(1, back.perColor[CollorType.Red]);
	}
}
