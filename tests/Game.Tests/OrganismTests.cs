/*
 * Builds small test organisms (a body with a limb, a nested root, a [NotAChild] spare limb and a
 * live leaf collection) and the game's own PrimalBody, then checks what Arise, Setup and ToSleep
 * do to them. Each test starts its tree from the top, passing null as carrier and the body itself
 * as root, then asserts carrier, root and isAlive on each level. Leaf listens to its stream only
 * while awake, so whether heard changes after Send shows whether a leaf is alive.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The organism tree rules the game model rests on: how a body reaches its children, how live
/// collections and cells wake and put to sleep what they hold, and that [NotAChild] fields are
/// left alone.
/// </summary>
public class OrganismTests
{
	public class Body : Root<IOrganism, IRoot>
	{
		public Limb limb = new Limb();
		public Organ organ = new Organ();
		/// <summary>
		/// Arise must leave this limb, and the leaf inside it, without a carrier and asleep.
		/// </summary>
		[NotAChild]
		public Limb spare = new Limb();
		public BioCollection<Leaf> leaves = new BioCollection<Leaf>();
	}

	public class Limb : Organism<Body, Body>
	{
		public Leaf leaf = new Leaf();
		/// <summary>
		/// Counts WakeUp calls, so a second wake-up of the same limb during one Arise would show
		/// here.
		/// </summary>
		public int wakes;

		public override void WakeUp()
		{
			wakes++;
			base.WakeUp();
		}
	}

	/// <summary>
	/// A root nested inside Body: its own leaf takes it as root, while its root is still Body.
	/// </summary>
	public class Organ : Root<Body, Body>
	{
		public Leaf leaf = new Leaf();
	}

	public class Leaf : Organism<IOrganism, IRoot>
	{
		public Stream<int> source = new Stream<int>();
		public int heard;

		public override void Spread()
		{
			base.Spread();
			// The subscription is kept in collect; once the leaf sleeps, Send no longer reaches
			// heard.
			collect = source.Listen(v => heard += v);
		}
	}

	[Fact]
	public void ArisenBodyReachesChildrenAndGrandchildren()
	{
		var body = new Body();
		body.Arise(null, body);

		Assert.True(body.isAlive);
		Assert.Same(body, body.limb.carrier);
		Assert.Same(body, body.limb.root);
		Assert.Same(body.limb, body.limb.leaf.carrier);
		Assert.Same(body, body.limb.leaf.root);
		Assert.True(body.limb.leaf.isAlive);
		Assert.Equal(1, body.limb.wakes);
		// A root inside the tree is the root of what lies below it.
		Assert.Same(body.organ, body.organ.leaf.root);
		Assert.Same(body, body.organ.root);

		body.ToSleep();
		Assert.False(body.limb.isAlive);
		Assert.False(body.limb.leaf.isAlive);
	}

	[Fact]
	public void RealBodyLinksItsTree()
	{
		var body = new PrimalBody();
		body.instanceController = new InstanceController();
		body.Setup(null, body);

		var ic = body.instanceController;
		Assert.Same(body, ic.carrier);
		Assert.Same(body, ic.root);
		Assert.Same(body, body.questController.carrier);
		Assert.Same(body, body.questController.root);
		Assert.Same(ic, ic.abilityController.carrier);
		Assert.Same(ic, ic.abilityController.root);
		Assert.Same(ic.enemies, ic.enemies.enemyTurnController.carrier);
		Assert.Same(ic, ic.enemies.enemyTurnController.root);
	}

	[Fact]
	public void ItemAddedToLiveCollectionWakesAndRemovedOneSleeps()
	{
		var body = new Body();
		body.Arise(null, body);
		var added = 0;
		var removed = 0;
		body.leaves.ObserveAdd().Listen(e => added++);
		body.leaves.ObserveRemove().Listen(e => removed++);

		var leaf = new Leaf();
		body.leaves.Add(leaf);
		Assert.True(leaf.isAlive);
		Assert.Same(body, leaf.carrier);
		Assert.Same(body, leaf.root);
		Assert.Equal(1, added);
		leaf.source.Send(2);
		Assert.Equal(2, leaf.heard);

		body.leaves.Remove(leaf);
		Assert.False(leaf.isAlive);
		Assert.Equal(1, removed);
		// Sent after removal, this 3 is not added and heard stays 2, so the leaf's subscription
		// has ended.
		leaf.source.Send(3);
		Assert.Equal(2, leaf.heard);
	}

	[Fact]
	public void ItemFallingAsleepLeavesItsCollection()
	{
		var body = new Body();
		var early = new Leaf();
		body.leaves.Add(early);
		// Added before the body arose, the leaf stays asleep until Arise wakes the collection with
		// it.
		Assert.False(early.isAlive);
		body.Arise(null, body);
		Assert.True(early.isAlive);

		// Going to sleep on its own, the leaf is dropped from the collection.
		early.ToSleep();
		Assert.Empty(body.leaves);
	}

	[Fact]
	public void NotAChildFieldsAreLeftAlone()
	{
		var body = new Body();
		body.Arise(null, body);
		Assert.Null(body.spare.carrier);
		Assert.False(body.spare.isAlive);
		Assert.False(body.spare.leaf.isAlive);

		var state = new PassiveState("pet");
		var pet = new Passive();
		state.impl = pet;
		// The state arises, but the Passive set as its impl stays asleep and gets no root.
		state.Arise(null, body);
		Assert.True(state.isAlive);
		Assert.False(pet.isAlive);
		Assert.Null(pet.root);
	}

	[Fact]
	public void BioCellWakesNewValueAndPutsOldOneToSleep()
	{
		var ic = new InstanceController();
		var abilities = new AbilityController();
		// The ability controller arises under an InstanceController that never arose; new cell
		// values still take that controller as their root.
		abilities.Arise(ic, ic);
		var first = new TutorialProvider(new List<BaseAbility>(), 3);
		var second = new TutorialProvider(new List<BaseAbility>(), 3);

		abilities.providerCell.value = first;
		Assert.True(first.isAlive);
		Assert.Same(ic, first.root);
		// Replacing the value puts the old provider to sleep and wakes the new one.
		abilities.providerCell.value = second;
		Assert.False(first.isAlive);
		Assert.True(second.isAlive);
	}
}
