/*
 * Checks three data paths: HierarchicBinaryFormatter writing an object graph to a stream and
 * reading it back, PersistentData saving and restoring an object, and Sheet<T> building typed rows
 * from a CSV resource. The formatter test reads through a stream that returns one byte per Read.
 * It then replays the same bytes with a binder that rejects the Marked type. The nested types set
 * out which members each mechanism is expected to keep or drop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

#pragma warning disable CS0649

namespace Hangar.Sheets
{
    // Loaded by Sheet<Craft> from Resources/Hangar/Sheets.Craft.csv.
    class Craft
    {
        public enum Kind { Fighter, Bomber }
        public string name;
        public int count;
        /// <summary>
        /// The field is private behind a read-only property, yet the sheet fills it: the first row
        /// reads back 1.5 through Speed.
        /// </summary>
        private float speed;
        public Kind kind;
        public string note;
        public float Speed => speed;
    }
}

public class SystemTests
{
    private class KeepAttribute : Attribute { }

    private enum Mood { Calm, Angry = 7 }

    private class Node
    {
        public string Name;
        public Node Next, Shared;
        public List<Node> Nodes;
        public List<int> Numbers;
        public Mood Mood;
        public Marked Tag;
        public byte[] Bytes, SameBytes;
        public Node[] Pair;
        public int[] Ints;
        public decimal Price;
        public DateTime When;
        public sbyte Trim;
        /// <summary>
        /// A settable property, so it comes back as 4.
        /// </summary>
        public int Count { get; set; }
        private int hidden;
        /// <summary>
        /// A getter only over a private field, so the constructor's 9 is not carried over and the
        /// copy reads 0.
        /// </summary>
        public int Hidden { get { return hidden; } }
        public Node() { }
        public Node(int h) { hidden = h; }
    }

    /// <summary>
    /// Only members tagged with KeepAttribute are kept for this type, private ones included: Kept
    /// and secret survive, while Dropped comes back 0.
    /// </summary>
    [SerializationAttribute(typeof(KeepAttribute))]
    private class Marked
    {
        [Keep] public int Kept;
        public int Dropped;
        [Keep] private string secret;
        public string Secret { get { return secret; } set { secret = value; } }
    }

    // A network stream's way: each read returns at most one byte.
    private class Trickle : MemoryStream
    {
        /// <summary>
        /// Math.Min caps each read at one byte, so the formatter has to keep reading until it has
        /// everything it asked for.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
    }

    private class NoMarked : SerializationBinder
    {
        /// <summary>
        /// Returning null for any type name ending in Marked makes Deserialize throw
        /// SerializationException, which shows that the Tag's type is resolved through Binder.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) =>
            typeName.EndsWith("Marked") ? null : Assembly.Load(assemblyName).GetType(typeName, true);
    }

    private class Settings
    {
        /// <summary>
        /// Only this [SerializeField] field is restored by PersistentData; scratch keeps the
        /// loading object's value.
        /// </summary>
        [SerializeField] private string language;
        private int scratch;
        public Settings() { }
        public Settings(string l, int s) { language = l; scratch = s; }
        public string Language => language;
        public int Scratch => scratch;
    }

    [Fact]
    public void FormatterRoundTripKeepsSharedReferencesCyclesAndMarkedMembers()
    {
        Scene.Reset();
        Node a = new Node(9) { Name = "a", Mood = Mood.Angry, Count = 4, Numbers = new List<int> { 1, 2, 3 } };
        Node b = new Node { Name = "ünï", Next = a };
        // a and b point at each other and Shared aliases Next, so the copy must restore identity,
        // not duplicates.
        a.Next = a.Shared = b;
        a.Nodes = new List<Node> { b, null, a };
        a.Tag = new Marked { Kept = 5, Dropped = 6, Secret = "s" };
        // One array sits behind two fields, and the copy must share it too.
        a.Bytes = a.SameBytes = new byte[] { 7, 8 };
        a.Pair = new[] { b, a };
        a.Ints = new[] { 4, 5 };
        (a.Price, a.When, a.Trim) = (19.99m, new DateTime(2026, 12, 14, 4, 30, 0, DateTimeKind.Utc), -3);
        MemoryStream stream = new Trickle();
        new HierarchicBinaryFormatter().Serialize(stream, a);
        stream.Position = 0;

        Node r = (Node)new HierarchicBinaryFormatter().Deserialize(stream);
        // Rewinds to read the same bytes again, this time through the rejecting binder.
        stream.Position = 0;
        Assert.Throws<SerializationException>(() => new HierarchicBinaryFormatter { Binder = new NoMarked() }.Deserialize(stream));

        Assert.Equal("a", r.Name);
        Assert.Equal("ünï", r.Next.Name);
        Assert.Same(r, r.Next.Next);
        Assert.Same(r.Next, r.Shared);
        Assert.Equal(new object[] { r.Next, null, r }, r.Nodes.ToArray());
        Assert.Equal(new[] { 1, 2, 3 }, r.Numbers);
        // b never had Numbers set, and null stays null rather than becoming an empty list.
        Assert.Null(r.Next.Numbers);
        Assert.Equal(Mood.Angry, r.Mood);
        Assert.Equal(4, r.Count);
        Assert.Equal(0, r.Hidden);
        Assert.Equal(5, r.Tag.Kept);
        Assert.Equal(0, r.Tag.Dropped);
        Assert.Equal("s", r.Tag.Secret);
        Assert.Equal(new byte[] { 7, 8 }, r.Bytes);
        Assert.Same(r.Bytes, r.SameBytes);
        Assert.Equal(new[] { r.Next, r }, r.Pair);
        Assert.Equal(new[] { 4, 5 }, r.Ints);
        Assert.Equal((19.99m, a.When, (sbyte)-3), (r.Price, r.When, r.Trim));
    }

    [Fact]
    public void PersistentDataRestoresSerializeFieldMembersOnly()
    {
        Scene.Reset();
        Settings fresh = new Settings("en", 0);
        PersistentData.Load(fresh);  // nothing saved: left as it was
        Assert.Equal("en", fresh.Language);

        // Two saves of the same type go to one PersistentData component on a GameObject tagged
        // EditorOnly, and the later save wins.
        PersistentData.Save(new Settings("old", 1));
        PersistentData.Save(new Settings("fr", 8));
        PersistentData.Load(fresh);

        Assert.Equal("fr", fresh.Language);
        Assert.Equal(0, fresh.Scratch);
        GameObject holder = GameObject.FindWithTag("EditorOnly");
        Assert.Equal("PersistentData", holder.name);
        Assert.Single(holder.GetComponents<PersistentData>());
    }

    [Fact]
    public void SheetReadsQuotedCellsSkipsHeadersAndBlankLines()
    {
        Scene.Reset();
        // Header and blank lines produce no rows, so only two remain.
        var rows = Sheet<Hangar.Sheets.Craft>.Data;

        Assert.Equal(2, rows.Count);
        // A quoted cell may hold a comma and quote marks, and the note below spans two lines.
        Assert.Equal("Hawk, Mk \"II\"", rows[0].name);
        Assert.Equal(3, rows[0].count);
        Assert.Equal(1.5f, rows[0].Speed);
        Assert.Equal(Hangar.Sheets.Craft.Kind.Fighter, rows[0].kind);
        Assert.Equal("two\nlines", rows[0].note);
        // An empty cell reads as an empty string, and Kind is read into the enum.
        Assert.Equal(new object[] { "Owl", 2, 0.25f, Hangar.Sheets.Craft.Kind.Bomber, "" },
            new object[] { rows[1].name, rows[1].count, rows[1].Speed, rows[1].kind, rows[1].note });
        Assert.Empty(Sheet<Settings>.Data);  // no resource: empty, no throw
    }
}
