/// <summary>
/// Converts the Scopa.Logic game actions, match setup, match state and scores to and from the
/// protobuf wire format for protobuf-net. GetKeyImpl turns a type into its index in knownTypes,
/// folding StartGame and PlayCard into the GameAction key, and Serialize and Deserialize pass that
/// key to a typed Write or Read pair. Write methods emit numbered fields and nest child objects as
/// length-prefixed sub-items. Read methods loop over field headers, create the target only when
/// needed, and fill in any instance passed to them. The order of knownTypes and the key switches
/// must stay aligned.
/// </summary>
public sealed class ScopaSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// A type's index in this array is its key everywhere below: StartGame 0, PlayCard 1,
    /// GameAction 2, GameInitializer 3, MatchState 4, GameScore 5, GameMode 6, MatchResult 7 and
    /// TeamScore 8. Reordering or inserting an entry shifts every later key, so GetKeyImpl,
    /// Serialize and Deserialize would then cast values to the wrong type unless their switches
    /// change with it.
    /// </summary>
    private static readonly System.Type[] knownTypes = new System.Type[]{
        typeof(Scopa.Logic.StartGame),
        typeof(Scopa.Logic.PlayCard),
        typeof(Scopa.Logic.GameAction),
        typeof(Scopa.Logic.GameInitializer),
        typeof(Scopa.Logic.MatchState),
        typeof(Scopa.Logic.GameScore),
        typeof(Scopa.Logic.GameMode),
        typeof(Scopa.Logic.MatchResult),
        typeof(Scopa.Logic.TeamScore)
    };

    /// <summary>
    /// Passes a newly created instance to the reader's NoteObject before any of its fields are
    /// read, then returns it. This lets each Read create and register an object in a single
    /// expression such as value = NoteObject(new X(), reader).
    /// </summary>
    private static T NoteObject<T>(T value, ProtoBuf.ProtoReader reader)
    {
        ProtoBuf.ProtoReader.NoteObject(value, reader);
        return value;
    }

    // Serializers for 9 type(s)
    // ------------------------------
    // StartGame
    private static void Write(Scopa.Logic.GameAction value, ProtoBuf.ProtoWriter writer)
    {
        // A subtype is written as one length-prefixed sub-message: field 1 for PlayCard and field
        // 2 for StartGame, holding that subtype's own fields. A value whose runtime type is
        // exactly GameAction writes nothing, so it becomes an empty message. Any other GameAction
        // subclass throws ThrowUnexpectedSubtype.
        if (value is Scopa.Logic.PlayCard)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            // A null object is passed to StartSubItem here, while the nested-object writes further
            // down pass the child itself. EndSubItem is in a finally block so that the token is
            // closed on the exception path as well.
            var tok = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
            try
            {
                Write((Scopa.Logic.PlayCard)value, writer);
            }
            finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
        }
        else if (value is Scopa.Logic.StartGame)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
            try
            {
                Write((Scopa.Logic.StartGame)value, writer);
            }
            finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
        }
        else if (value.GetType() != typeof(Scopa.Logic.GameAction))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.GameAction), value.GetType()); }
    }
    /// <summary>
    /// Rebuilds a GameAction from the field that names its subtype. Because GameAction itself is
    /// never instantiated here, a message must contain field 1 or 2, or the caller must supply a
    /// value. Otherwise the read throws.
    /// </summary>
    private static Scopa.Logic.GameAction Read(Scopa.Logic.GameAction value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    {
                        // Runs when a caller-supplied value is not already a PlayCard. A PlayCard
                        // is created, registered, and passed to ProtoReader.Merge together with
                        // the old value, and reading continues on the object Merge returns.
                        if (value != null && !(value is Scopa.Logic.PlayCard))
                        {
                            var created = new Scopa.Logic.PlayCard();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            value = (Scopa.Logic.GameAction)ProtoBuf.ProtoReader.Merge(reader, value, created);
                        }
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // When value is still null, the cast gives a null PlayCard, and the
                        // PlayCard Read creates the instance itself. That object then becomes the
                        // GameAction returned.
                        value = Read((Scopa.Logic.PlayCard)value, reader);
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        break;
                    }
                case 2:
                    {
                        if (value != null && !(value is Scopa.Logic.StartGame))
                        {
                            var created = new Scopa.Logic.StartGame();
                            ProtoBuf.ProtoReader.NoteObject(created, reader);
                            value = (Scopa.Logic.GameAction)ProtoBuf.ProtoReader.Merge(reader, value, created);
                        }
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        value = Read((Scopa.Logic.StartGame)value, reader);
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        break;
                    }
                default:
                    // An unknown field that arrives before any subtype field, with no value passed
                    // in, throws: without a subtype number there is no concrete class to create.
                    // With a value present, the field is skipped.
                    if (value == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Scopa.Logic.GameAction));
                    reader.SkipField();
                    break;
            }
        }
        // An empty message with no supplied value ends here and throws. A supplied value is
        // returned unchanged.
        if (value == null) ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Scopa.Logic.GameAction));
        return value;
    }
    /// <summary>
    /// StartGame has no serialized members. Writing it only checks the exact type, so its
    /// sub-message inside GameAction field 2 has zero length.
    /// </summary>
    private static void Write(Scopa.Logic.StartGame value, ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(Scopa.Logic.StartGame))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.StartGame), value.GetType()); }
    }
    /// <summary>
    /// Every field that arrives is skipped. The instance is created on the first field, or at the
    /// end if the message was empty, so the result is never null.
    /// </summary>
    private static Scopa.Logic.StartGame Read(Scopa.Logic.StartGame value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            if (value == null) value = NoteObject(new Scopa.Logic.StartGame(), reader);
            reader.SkipField();
        }
        return value ?? NoteObject(new Scopa.Logic.StartGame(), reader);
    }
    // ------------------------------
    // PlayCard
    private static void Write(Scopa.Logic.PlayCard value, ProtoBuf.ProtoWriter writer)
    {
        // Only the exact PlayCard type is accepted. A derived class throws here instead of being
        // written with a subset of its data.
        if (value.GetType() != typeof(Scopa.Logic.PlayCard))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.PlayCard), value.GetType()); }
        // Zero ints are left out of the stream. For example, PlayerId 0 and PlayedCard 7 write
        // only field 2 = 7, and on reading, PlayerId keeps whatever a new PlayCard holds.
        var val1 = value.PlayerId;
        if (val1 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val1, writer);
        }
        var val2 = value.PlayedCard;
        if (val2 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val2, writer);
        }
        // TakenCards is written unpacked, with one field-3 header per element. [3, 4] becomes two
        // field-3 entries, and a null list writes nothing.
        var val3 = value.TakenCards;
        if (val3 != null) foreach (int item in val3)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
    }
    /// <summary>
    /// Fills value or a new PlayCard, one field header at a time, until the reader returns 0 at the
    /// end of the sub-message. Field 3 adds to any TakenCards list already present instead of
    /// replacing it.
    /// </summary>
    private static Scopa.Logic.PlayCard Read(Scopa.Logic.PlayCard value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int tmp;
            switch (field)
            {
                case 1:
                    if (value == null) value = NoteObject(new Scopa.Logic.PlayCard(), reader);
                    value.PlayerId = (reader.ReadInt32());
                    break;
                case 2:
                    if (value == null) value = NoteObject(new Scopa.Logic.PlayCard(), reader);
                    value.PlayedCard = (reader.ReadInt32());
                    break;
                case 3:
                    if (value == null) value = NoteObject(new Scopa.Logic.PlayCard(), reader);
                    // newValue3 keeps the list reference from before reading. The comparison below
                    // uses it to tell whether a list had to be created.
                    var oldValue3 = value.TakenCards; var newValue3 = oldValue3;
                    if (oldValue3 == null) oldValue3 = new System.Collections.Generic.List<int>();
                    // Both encodings are accepted. Unpacked data has a Variant header per element,
                    // while packed data is a single length-delimited (String) block of varints
                    // read until the block ends.
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        // TryReadFieldHeader consumes the next header only if it is field 3 again,
                        // so a run of consecutive elements is read in one pass. A different field
                        // ends the loop and is handled by the outer while.
                        do { oldValue3.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            oldValue3.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // If TakenCards already existed, the items were added to it in place and
                    // nothing is assigned. Only a newly created list is stored. For example, an
                    // existing [1] plus wire items 2 and 5 gives [1, 2, 5].
                    newValue3 = (ReferenceEquals(oldValue3, newValue3) ? null : oldValue3);
                    if (newValue3 != null) value.TakenCards = newValue3;
                    break;
                default:
                    // An unknown field still creates the instance before it is skipped, so a
                    // message that holds only unknown fields still yields a PlayCard.
                    if (value == null) value = NoteObject(new Scopa.Logic.PlayCard(), reader);
                    reader.SkipField();
                    break;
            }
        }
        // An empty sub-message returns a fresh PlayCard rather than null.
        return value ?? NoteObject(new Scopa.Logic.PlayCard(), reader);
    }
    // ------------------------------
    // GameInitializer
    private static void Write(Scopa.Logic.GameInitializer value, ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(Scopa.Logic.GameInitializer))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.GameInitializer), value.GetType()); }
        // A RandomSeed of 0 is not written, and a null MatchState is also omitted. An initializer
        // holding only those defaults therefore serializes to zero bytes.
        var val1 = value.RandomSeed;
        if (val1 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val1, writer);
        }
        var val2 = value.MatchState;
        if (val2 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            // MatchState is written as length-prefixed field 2 through the MatchState Write, and
            // its nested GameScore and GameMode sub-items are included inside it.
            var tok = ProtoBuf.ProtoWriter.StartSubItem(val2, writer);
            try { Write(val2, writer); }
            finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
        }
    }
    private static Scopa.Logic.GameInitializer Read(Scopa.Logic.GameInitializer value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameInitializer(), reader);
                    value.RandomSeed = (reader.ReadInt32());
                    break;
                case 2:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameInitializer(), reader);
                    // The existing MatchState, if there is one, is passed into the MatchState
                    // Read. Wire fields then overwrite or add to it, and fields absent from the
                    // stream keep their current values.
                    var tmp3 = value.MatchState;
                    var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newValue3 = Read(tmp3, reader);
                    ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    // The MatchState Read never returns null, so this assignment always happens.
                    // When the object was reused, it stores the same reference again.
                    if (newValue3 != null) value.MatchState = newValue3;
                    break;
                default:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameInitializer(), reader);
                    reader.SkipField();
                    break;
            }
        }
        return value ?? NoteObject(new Scopa.Logic.GameInitializer(), reader);
    }
    // ------------------------------
    // MatchState
    private static void Write(Scopa.Logic.MatchState value, ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(Scopa.Logic.MatchState))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.MatchState), value.GetType()); }
        System.Collections.Generic.IList<Scopa.Logic.GameScore> val1;
        // Each GameScore becomes its own field-1 sub-message, in list order. A null list writes no
        // field 1 at all.
        if ((val1 = value.PreviousScore) != null)
        {
            foreach (Scopa.Logic.GameScore subValue in val1)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                var tok = ProtoBuf.ProtoWriter.StartSubItem(subValue, writer);
                try { Write(subValue, writer); }
                finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
            }
        }
        // GameMode is written only when it is set, so on reading, a missing field 2 leaves
        // GameMode as a new MatchState holds it.
        var val2 = value.GameMode;
        if (val2 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(val2, writer);
            try { Write(val2, writer); }
            finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
        }
        // Points, numberOfPlayers, startingPlayerId and currentTurn all follow the same
        // zero-omission rule, as fields 3, 4, 6 and 7.
        var val3 = value.Points;
        if (val3 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val3, writer);
        }
        var val4 = value.numberOfPlayers;
        if (val4 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val4, writer);
        }
        var val5 = value.matchResult;
        // This compares against the enum member whose underlying value is zero, whatever its wire
        // number. That member is never written and reads back as whatever a new MatchState holds.
        if (val5 != default(Scopa.Logic.MatchResult)) // explicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
            // Wire numbers are fixed here independently of the enum's own values: Unfinished=-1,
            // Won0=0, Won1=1, Draw=2. Adding a member means extending this switch,
            // the one in MatchState Read and both MatchResult methods, or writing it throws.
            switch (val5)
            {
                case Scopa.Logic.MatchResult.Unfinished: ProtoBuf.ProtoWriter.WriteInt32(-1, writer); break;
                case Scopa.Logic.MatchResult.Won0: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
                case Scopa.Logic.MatchResult.Won1: ProtoBuf.ProtoWriter.WriteInt32(1, writer); break;
                case Scopa.Logic.MatchResult.Draw: ProtoBuf.ProtoWriter.WriteInt32(2, writer); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, val5); break;
            }
        }
        var val6 = value.startingPlayerId;
        if (val6 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val6, writer);
        }
        var val7 = value.currentTurn;
        if (val7 != default(int)) // implicit zero default
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(val7, writer);
        }
    }
    /// <summary>
    /// Merges wire fields into value or a new MatchState. Scalar fields take the last value seen,
    /// while PreviousScore gains entries and GameMode is updated in place.
    /// </summary>
    private static Scopa.Logic.MatchState Read(Scopa.Logic.MatchState value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int tmp;
            switch (field)
            {
                case 1:
                    {
                        if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                        // As with TakenCards, new GameScore entries are added to an existing
                        // PreviousScore list. A list is assigned only when it had to be created
                        // here.
                        var oldValue1 = value.PreviousScore; var newValue1 = oldValue1;
                        if (oldValue1 == null) oldValue1 = new System.Collections.Generic.List<Scopa.Logic.GameScore>();
                        // tmp holds the field number so that TryReadFieldHeader continues only
                        // while consecutive headers are field 1 again. Every GameScore comes from
                        // a separate length-prefixed sub-message.
                        tmp = reader.FieldNumber;
                        do
                        {
                            ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                            // Each element is read starting from default (null), so every entry is
                            // a new GameScore built only from its own sub-message.
                            oldValue1.Add(Read(default(Scopa.Logic.GameScore), reader));
                            ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        }
                        while (reader.TryReadFieldHeader(tmp));
                        newValue1 = (ReferenceEquals(oldValue1, newValue1) ? null : oldValue1);
                        if (newValue1 != null) value.PreviousScore = newValue1;
                        break;
                    }
                case 2:
                    {
                        if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                        // An existing GameMode is passed into the GameMode Read and updated in
                        // place. A missing GameMode is created by that Read.
                        var tmp2 = value.GameMode;
                        var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        var newValue2 = Read(tmp2, reader);
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        if (newValue2 != null) value.GameMode = newValue2;
                        break;
                    }
                case 3:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    value.Points = (reader.ReadInt32());
                    break;
                case 4:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    value.numberOfPlayers = (reader.ReadInt32());
                    break;
                case 5:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    // Wire numbers -1 to 2 map back to the enum members listed above the Write
                    // switch. Any other number throws through ThrowEnumException, and matchResult
                    // is left unchanged.
                    tmp = reader.ReadInt32();
                    switch (tmp)
                    {
                        case -1: value.matchResult = Scopa.Logic.MatchResult.Unfinished; break;
                        case 0: value.matchResult = Scopa.Logic.MatchResult.Won0; break;
                        case 1: value.matchResult = Scopa.Logic.MatchResult.Won1; break;
                        case 2: value.matchResult = Scopa.Logic.MatchResult.Draw; break;
                        default: reader.ThrowEnumException(typeof(Scopa.Logic.MatchResult), tmp); break;
                    }
                    break;
                case 6:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    value.startingPlayerId = (reader.ReadInt32());
                    break;
                case 7:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    value.currentTurn = (reader.ReadInt32());
                    break;
                default:
                    if (value == null) value = NoteObject(new Scopa.Logic.MatchState(), reader);
                    reader.SkipField();
                    break;
            }
        }
        return value ?? NoteObject(new Scopa.Logic.MatchState(), reader);
    }
    // ------------------------------
    // GameScore
    private static void Write(Scopa.Logic.GameScore value, ProtoBuf.ProtoWriter writer)
    {
        // Only the exact GameScore type is accepted. The two arrays are written as repeated fields
        // 1 and 2.
        if (value.GetType() != typeof(Scopa.Logic.GameScore))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.GameScore), value.GetType()); }
        var val1 = value.teamScores;
        if (val1 != null)
        {
            foreach (Scopa.Logic.TeamScore subValue in val1)
            {
                // Null entries in teamScores are skipped when writing, so they shrink the array on
                // reading. For example, [a, null, b] reads back as [a, b].
                if (subValue != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    var tok = ProtoBuf.ProtoWriter.StartSubItem(subValue, writer);
                    try { Write(subValue, writer); }
                    finally { ProtoBuf.ProtoWriter.EndSubItem(tok, writer); }
                }
            }
        }
        var val2 = value.TotalScores;
        if (val2 != null)
        {
            // TotalScores is written unpacked, with one field-2 header per int. Unlike the scalar
            // fields, zero elements are kept, so [0, 5] writes two entries.
            foreach (int subValue in val2)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(subValue, writer);
            }
        }
    }
    /// <summary>
    /// Builds or fills a GameScore. Each contiguous run of field 1 or field 2 produces a new array
    /// that replaces the member's previous contents.
    /// </summary>
    private static Scopa.Logic.GameScore Read(Scopa.Logic.GameScore value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            int tmp;
            switch (field)
            {
                case 1:
                    {
                        if (value == null) value = NoteObject(new Scopa.Logic.GameScore(), reader);
                        // The list starts empty, not from the existing teamScores. If field-1 runs
                        // are separated by other fields, only the last run survives. The Write
                        // above always emits all field-1 entries together.
                        var oldValue1 = new System.Collections.Generic.List<Scopa.Logic.TeamScore>();
                        tmp = reader.FieldNumber;
                        do
                        {
                            ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                            oldValue1.Add(Read(default(Scopa.Logic.TeamScore), reader));
                            ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        }
                        while (reader.TryReadFieldHeader(tmp));
                        // The collected TeamScore objects are copied into an exactly sized array.
                        // Three sub-messages give a teamScores array of length 3.
                        var newValue1 = new Scopa.Logic.TeamScore[oldValue1.Count];
                        oldValue1.CopyTo(newValue1, 0);
                        if (newValue1 != null) value.teamScores = newValue1;
                        break;
                    }
                case 2:
                    {
                        if (value == null) value = NoteObject(new Scopa.Logic.GameScore(), reader);
                        var oldValue2 = new System.Collections.Generic.List<int>();
                        // TotalScores accepts both unpacked and packed input, as the PlayCard
                        // field 3 does. Either way, the result replaces any existing array.
                        if (reader.WireType != ProtoBuf.WireType.String)
                        {
                            tmp = reader.FieldNumber;
                            do { oldValue2.Add(reader.ReadInt32()); }
                            while (reader.TryReadFieldHeader(tmp));
                        }
                        else
                        {
                            ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                            while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                            {
                                oldValue2.Add(reader.ReadInt32());
                            }
                            ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                        }
                        var newValue2 = new int[oldValue2.Count];
                        oldValue2.CopyTo(newValue2, 0);
                        if (newValue2 != null) value.TotalScores = newValue2;
                        break;
                    }
                default:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameScore(), reader);
                    reader.SkipField();
                    break;
            }
        }
        return value ?? NoteObject(new Scopa.Logic.GameScore(), reader);
    }
    // ------------------------------
    // GameMode
    private static void Write(Scopa.Logic.GameMode value, ProtoBuf.ProtoWriter writer)
    {
        if (value.GetType() != typeof(Scopa.Logic.GameMode))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.GameMode), value.GetType()); }
        // All four flags are written even when false, so a GameMode always produces four fields.
        // Each one read back sets its property directly.
        var val1 = value.Napola;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val1, writer);
        var val2 = value.GoldKing;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val2, writer);
        var val3 = value.Scopone;
        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val3, writer);
        var val4 = value.AceTakesAll;
        ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val4, writer);
    }
    /// <summary>
    /// Each flag takes the last value on the wire. A flag absent from the stream keeps the value it
    /// had in the instance passed in or in a new GameMode.
    /// </summary>
    private static Scopa.Logic.GameMode Read(Scopa.Logic.GameMode value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                case 1:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameMode(), reader);
                    value.Napola = (reader.ReadBoolean());
                    break;
                case 2:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameMode(), reader);
                    value.GoldKing = (reader.ReadBoolean());
                    break;
                case 3:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameMode(), reader);
                    value.Scopone = (reader.ReadBoolean());
                    break;
                case 4:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameMode(), reader);
                    value.AceTakesAll = (reader.ReadBoolean());
                    break;
                default:
                    if (value == null) value = NoteObject(new Scopa.Logic.GameMode(), reader);
                    reader.SkipField();
                    break;
            }
        }
        return value ?? NoteObject(new Scopa.Logic.GameMode(), reader);
    }
    // ------------------------------
    // MatchResult
    private static void Write(Scopa.Logic.MatchResult value, ProtoBuf.ProtoWriter writer)
    {
        // Writes a bare MatchResult as field 1, using the same wire numbers as MatchState field 5.
        // A value outside the four listed members throws.
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (value)
        {
            case Scopa.Logic.MatchResult.Unfinished: ProtoBuf.ProtoWriter.WriteInt32(-1, writer); break;
            case Scopa.Logic.MatchResult.Won0: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case Scopa.Logic.MatchResult.Won1: ProtoBuf.ProtoWriter.WriteInt32(1, writer); break;
            case Scopa.Logic.MatchResult.Draw: ProtoBuf.ProtoWriter.WriteInt32(2, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, value); break;
        }
    }
    /// <summary>
    /// Ignores value and reads a single int at the reader's current position, mapping it back
    /// through the same table. Unknown numbers throw. Callers get the zero-valued member only if
    /// ThrowEnumException returns.
    /// </summary>
    private static Scopa.Logic.MatchResult Read(Scopa.Logic.MatchResult value, ProtoBuf.ProtoReader reader)
    {
        var result = default(Scopa.Logic.MatchResult);
        var tmp = reader.ReadInt32();
        switch (tmp)
        {
            case -1: result = Scopa.Logic.MatchResult.Unfinished; break;
            case 0: result = Scopa.Logic.MatchResult.Won0; break;
            case 1: result = Scopa.Logic.MatchResult.Won1; break;
            case 2: result = Scopa.Logic.MatchResult.Draw; break;
            default: reader.ThrowEnumException(typeof(Scopa.Logic.MatchResult), tmp); break;
        }
        return result;
    }
    // ------------------------------
    // TeamScore
    private static void Write(Scopa.Logic.TeamScore value, ProtoBuf.ProtoWriter writer)
    {
        // Only the exact TeamScore type is accepted. Its five int arrays are written unpacked, as
        // repeated headers with one element each.
        if (value.GetType() != typeof(Scopa.Logic.TeamScore))
        { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Scopa.Logic.TeamScore), value.GetType()); }
        var val1 = value.Cards;
        if (val1 != null) foreach (int item in val1)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
        var val2 = value.Scope;
        if (val2 != null) foreach (int item in val2)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
        var val3 = value.Primiera;
        if (val3 != null) foreach (int item in val3)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
        var val4 = value.Golds;
        if (val4 != null) foreach (int item in val4)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
        // GoldSeven (field 5) and GoldKing (field 7) are always written, true or false, in
        // contrast to the arrays, which write nothing when they are null.
        var val5 = value.GoldSeven;
        ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val5, writer);
        var val6 = value.Napola;
        if (val6 != null) foreach (int item in val6)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(item, writer);
        }
        var val7 = value.GoldKing;
        ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(val7, writer);
    }
    /// <summary>
    /// Fills a TeamScore. Each int-array field adds its elements to the end of the array already
    /// present, so separated runs of the same field concatenate.
    /// </summary>
    private static Scopa.Logic.TeamScore Read(Scopa.Logic.TeamScore value, ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0)
        {
            // These locals are declared once per header and shared by every array case. tmp is
            // reused first as the field number and then as the old array's length.
            int[] oldArr, newArr;
            System.Collections.Generic.List<int> list;
            int tmp;
            switch (field)
            {
                case 1:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    oldArr = value.Cards;
                    list = new System.Collections.Generic.List<int>();
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        do { list.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            list.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // The new array is the old contents followed by the incoming items. For
                    // example, Cards [1, 2] plus wire items 5 and 9 gives a new array [1, 2, 5,
                    // 9], and the old array is not changed.
                    tmp = oldArr == null ? 0 : oldArr.Length;
                    newArr = new int[tmp + list.Count];
                    if (tmp != 0) oldArr.CopyTo(newArr, 0);
                    list.CopyTo(newArr, tmp);
                    if (newArr != null) value.Cards = newArr;
                    break;
                case 2:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    oldArr = value.Scope;
                    list = new System.Collections.Generic.List<int>();
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        do { list.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            list.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // Same concatenation for Scope. A null existing array counts as length 0, so
                    // only the read items are stored.
                    tmp = oldArr == null ? 0 : oldArr.Length;
                    newArr = new int[tmp + list.Count];
                    if (tmp != 0) oldArr.CopyTo(newArr, 0);
                    list.CopyTo(newArr, tmp);
                    if (newArr != null) value.Scope = newArr;
                    break;
                case 3:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    oldArr = value.Primiera;
                    list = new System.Collections.Generic.List<int>();
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        do { list.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            list.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // Same concatenation for Primiera.
                    tmp = oldArr == null ? 0 : oldArr.Length;
                    newArr = new int[tmp + list.Count];
                    if (tmp != 0) oldArr.CopyTo(newArr, 0);
                    list.CopyTo(newArr, tmp);
                    if (newArr != null) value.Primiera = newArr;
                    break;
                case 4:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    oldArr = value.Golds;
                    list = new System.Collections.Generic.List<int>();
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        do { list.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            list.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // Same concatenation for Golds.
                    tmp = oldArr == null ? 0 : oldArr.Length;
                    newArr = new int[tmp + list.Count];
                    if (tmp != 0) oldArr.CopyTo(newArr, 0);
                    list.CopyTo(newArr, tmp);
                    if (newArr != null) value.Golds = newArr;
                    break;
                // A repeated field 5 overwrites the flag, so only the last GoldSeven value counts.
                case 5:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    value.GoldSeven = (reader.ReadBoolean());
                    break;
                case 6:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    oldArr = value.Napola;
                    list = new System.Collections.Generic.List<int>();
                    if (reader.WireType != ProtoBuf.WireType.String)
                    {
                        tmp = reader.FieldNumber;
                        do { list.Add(reader.ReadInt32()); }
                        while (reader.TryReadFieldHeader(tmp));
                    }
                    else
                    {
                        ProtoBuf.SubItemToken tok = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader))
                        {
                            list.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(tok, reader);
                    }
                    // Same concatenation for Napola, which is field 6. Field 5 is the GoldSeven
                    // flag between Golds and Napola.
                    tmp = oldArr == null ? 0 : oldArr.Length;
                    newArr = new int[tmp + list.Count];
                    if (tmp != 0) oldArr.CopyTo(newArr, 0);
                    list.CopyTo(newArr, tmp);
                    if (newArr != null) value.Napola = newArr;
                    break;
                case 7:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    value.GoldKing = (reader.ReadBoolean());
                    break;
                default:
                    if (value == null) value = NoteObject(new Scopa.Logic.TeamScore(), reader);
                    reader.SkipField();
                    break;
            }
        }
        // An empty sub-message, such as a TeamScore with all arrays null and neither flag written,
        // still returns a new TeamScore.
        return value ?? NoteObject(new Scopa.Logic.TeamScore(), reader);
    }
    // ------------------------------
    protected override int GetKeyImpl(System.Type type)
    {
        // Array.IndexOf gives -1 for a type not in knownTypes. The default branch returns that -1
        // as the key.
        int key = System.Array.IndexOf(knownTypes, type);
        switch (key)
        {
            // Both subtypes map to the GameAction key 2. Their data is therefore always written
            // through the GameAction Write, wrapped in field 1 or 2, and read back through the
            // GameAction Read, which chooses the subtype.
            case 0 /* Scopa.Logic.StartGame */: return 2; // "Scopa.Logic.GameAction"
            case 1 /* Scopa.Logic.PlayCard */:  return 2; // "Scopa.Logic.GameAction"
            default: return key;
        }
    }
    // ------------------------------
    protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter writer)
    {
        // Casts value to the type registered at this key and writes it. A value that does not
        // match the key's type fails the cast with InvalidCastException.
        switch (key)
        {
            // GetKeyImpl here never returns 0 or 1. These entries write a subtype's fields without
            // the GameAction wrapper only when those keys are passed directly.
            case 0: Write((Scopa.Logic.StartGame)value, writer); break;
            case 1: Write((Scopa.Logic.PlayCard)value, writer); break;
            case 2: Write((Scopa.Logic.GameAction)value, writer); break;
            case 3: Write((Scopa.Logic.GameInitializer)value, writer); break;
            case 4: Write((Scopa.Logic.MatchState)value, writer); break;
            case 5: Write((Scopa.Logic.GameScore)value, writer); break;
            case 6: Write((Scopa.Logic.GameMode)value, writer); break;
            case 7: Write((Scopa.Logic.MatchResult)value, writer); break;
            case 8: Write((Scopa.Logic.TeamScore)value, writer); break;
            // Any other key, including -1 for an unlisted type, writes nothing.
            default: break;
        }
    }
    /// <summary>
    /// Passes the existing object, or null, to the typed Read for the key and returns that method's
    /// result. Every typed Read except the GameAction and MatchResult ones returns a non-null
    /// object.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader reader)
    {
        switch (key)
        {
            case 0: return Read((Scopa.Logic.StartGame)value, reader);
            case 1: return Read((Scopa.Logic.PlayCard)value, reader);
            case 2: return Read((Scopa.Logic.GameAction)value, reader);
            case 3: return Read((Scopa.Logic.GameInitializer)value, reader);
            case 4: return Read((Scopa.Logic.MatchState)value, reader);
            case 5: return Read((Scopa.Logic.GameScore)value, reader);
            case 6: return Read((Scopa.Logic.GameMode)value, reader);
            // MatchResult is a value type, so a null value cannot be unboxed. In that case it is
            // replaced by the default member, which the MatchResult Read ignores anyway.
            case 7: return Read(value == null ? default(Scopa.Logic.MatchResult) : (Scopa.Logic.MatchResult)value, reader);
            case 8: return Read((Scopa.Logic.TeamScore)value, reader);
            // Unknown keys, including -1, return null without reading anything from the stream.
            default: return null;
        }
    }
    // ------------------------------
}
