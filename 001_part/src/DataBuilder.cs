/*
 * Hand-written protobuf-net TypeModel that serializes and deserializes seven Data types to and
 * from the protobuf wire format without runtime reflection. The base TypeModel gets a type's key
 * from GetKeyImpl, which is the type's index in knownTypes, and passes that key to Serialize or
 * Deserialize. Those two methods dispatch to one typed Write or Read overload per type. Root is
 * the top of the tree: its Write and Read recurse into Options, TutorialData, UserData, Package
 * and Quest, and Package recurses into Level, with each nested message framed by a sub-item token.
 * The order of knownTypes and the case numbers in both dispatch switches must stay in step.
 */
using System;
using ProtoBuf.Meta;
using ProtoBuf;
using System.Collections.Generic;
using Data;

/// <summary>
/// Holds no instance fields of its own. All per-call state lives in the ProtoWriter or ProtoReader
/// passed to each method, and the only shared state is the static, read-only type table.
/// </summary>
public sealed class DataBuilder : ProtoBuf.Meta.TypeModel
{
    public DataBuilder() { }
    /// <summary>
    /// The position of each type in this array is its key: Level is 0, Options 1, Package 2, Quest
    /// 3, Root 4, TutorialData 5 and UserData 6, matching the case labels in Serialize and
    /// Deserialize. Inserting or reordering an entry shifts every later key, so both switches must
    /// change with it.
    /// </summary>
    static readonly Type[] knownTypes = new Type[]{ typeof(Data.Level), typeof(Data.Options), typeof(Data.Package), typeof(Data.Quest), typeof(Data.Root), typeof(Data.TutorialData), typeof(Data.UserData) };
    /// <summary>
    /// Writes Level's fields in ascending field-number order, with key (field 100) last. Any int
    /// that is zero, any bool that is false and any null array or string is left out, so a
    /// default-valued field costs no bytes and a reader sees it as absent. obj must be non-null:
    /// GetType is called on it first, and Package's Write checks each item for null before calling
    /// here.
    /// </summary>
    private static void Write(Data.Level obj, ProtoWriter dest)
    {
        // Only the exact Level type is accepted. A subclass would otherwise be written with just
        // Level's fields and read back as a plain Level, so it is rejected here instead.
        if(obj.GetType() != typeof(Data.Level)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Level), obj.GetType());
        // Field 1 is a varint with tag byte (1 << 3) | 0 = 0x08. WriteInt32 follows protobuf int32
        // rules, so 300 takes two bytes while a negative value such as -1 is sign-extended to ten
        // bytes.
        if(obj.num != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.num, dest);
        }
        // Each row of the jagged array becomes its own field-2 entry, in array order, so the
        // reader can rebuild rows one per entry.
        if(obj.level != null)
        {
            foreach (byte[] item in obj.level)
            {
                // A null row is skipped rather than written as empty. A 3-row array whose middle
                // row is null therefore reads back as 2 rows, with the last row moved up to index
                // 1.
                if(item != null)
                {
                    // WireType.String means length-delimited: the row's bytes follow a varint
                    // length, so an empty but non-null row is still written, with length 0.
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                    ProtoBuf.ProtoWriter.WriteBytes(item, dest);
                }
            }
        }
        // width, height and blockcount follow the same zero-omitting rule as num. A reader
        // starting from a fresh Level keeps whatever value the Level constructor gives a field
        // that was not written.
        if(obj.width != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.width, dest);
        }
        if(obj.height != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.height, dest);
        }
        if(obj.blockcount != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.blockcount, dest);
        }
        // index, hinder and rotateIndex are single byte arrays, each written as one
        // length-delimited entry when non-null. An empty array is still written.
        if(obj.index != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes(obj.index, dest);
        }
        if(obj.hinder != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes(obj.hinder, dest);
        }
        // The three flags are written only when true, each as the varint 1. A false flag leaves no
        // trace in the output.
        if(obj.isRotate)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(obj.isRotate, dest);
        }
        if(obj.isDouble)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(obj.isDouble, dest);
        }
        if(obj.isFake)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(obj.isFake, dest);
        }
        if(obj.rotateIndex != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes(obj.rotateIndex, dest);
        }
        // author is written as length-prefixed UTF-8 when non-null. An empty string is still
        // written.
        if(obj.author != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.author, dest);
        }
        // Every type in this model uses field 100 for key. Its tag (100 << 3) | 2 = 802 needs two
        // varint bytes, 0xA2 0x06.
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Reads field headers until ReadFieldHeader returns 0, which marks the end of the stream or of
    /// the current sub-item. obj may be null; a Level is then created on the first field seen, or
    /// after the loop if the message is empty, so the method never returns null. When obj is given,
    /// fields in the stream overwrite or extend it and absent fields keep their current values.
    /// </summary>
    private static Data.Level Read(Data.Level obj, ProtoReader source)
    {
        int num;
        // The switch is the body of the while, so each continue goes straight back to read the
        // next header.
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 1:
        {
            // Every case repeats this lazy creation so that whichever field arrives first builds
            // the object. NoteObject registers the new instance with the reader before any of its
            // fields are filled.
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // A repeated field 1 simply overwrites the earlier value, so the last value in the
            // stream wins.
            obj.num = source.ReadInt32();
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // New rows are appended to any rows already on obj rather than replacing them. For
            // example, if obj.level has 2 rows and the stream holds 3 consecutive field-2 entries,
            // the loop gathers 3 and value gets length 5, with the old rows at 0 and 1 and the new
            // ones at 2 to 4.
            byte[][] oldArray = obj.level;
            List<byte[]> newItems = new List<byte[]>();
            // tail is the field number just read. TryReadFieldHeader consumes the next header only
            // if it has this same number, so the loop stops at the first different field and
            // leaves that header for the outer while.
            int tail = source.FieldNumber;
            do
            {
                // null is passed so each row gets a fresh array instead of being appended onto the
                // previous row.
                newItems.Add(ProtoReader.AppendBytes(null, source));
            } while (source.TryReadFieldHeader(tail));
            // If field-2 entries are split by other fields, this case runs again for the later
            // group and grows the array a second time, which keeps all rows in stream order.
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            byte[][] value = new byte[oldLen + newItems.Count][];
            if(oldLen != 0) oldArray.CopyTo(value, 0);
            newItems.CopyTo(value, oldLen);
            if(value != null)
            {
                obj.level = value;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.width = source.ReadInt32();
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.height = source.ReadInt32();
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.blockcount = source.ReadInt32();
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // AppendBytes is given the existing array, so bytes already on obj, whether from the
            // caller or from an earlier field-6 entry, are extended by the new data instead of
            // being replaced.
            byte[] value = ProtoReader.AppendBytes(obj.index, source);
            if(value != null)
            {
                obj.index = value;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // hinder follows the same append rule as index. Reading into a Level that already has
            // hinder bytes yields the old bytes followed by the new ones.
            byte[] value = ProtoReader.AppendBytes(obj.hinder, source);
            if(value != null)
            {
                obj.hinder = value;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // ReadBoolean reads a varint. The writer only emits this field when the flag is true,
            // so a missing field leaves isRotate as it was.
            obj.isRotate = source.ReadBoolean();
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.isDouble = source.ReadBoolean();
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.isFake = source.ReadBoolean();
            continue;
        }
        case 11:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // rotateIndex also appends onto existing bytes, like index and hinder.
            byte[] value = ProtoReader.AppendBytes(obj.rotateIndex, source);
            if(value != null)
            {
                obj.rotateIndex = value;
            }
            continue;
        }
        case 12:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // A later field-12 entry replaces author. A null from ReadString leaves the old value
            // in place.
            string value = source.ReadString();
            if(value != null)
            {
                obj.author = value;
            }
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // key is set the same way in every Read overload here: the last field-100 string wins.
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        // Any field number not listed above is skipped according to its wire type, so unexpected
        // fields do not stop the read. Their data is dropped and not kept on obj.
        default:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        // Reached when the stream or sub-item held no fields at all. An empty message still yields
        // a new Level, so callers building arrays never receive null from here.
        if(obj == null)
        {
            Data.Level result = new Data.Level();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// Options carries only key. A null key produces an empty body, which Root still frames as a
    /// zero-length sub-item under field 1.
    /// </summary>
    private static void Write(Data.Options obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Options)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Options), obj.GetType());
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Uses the same loop and lazy creation as Read(Level), with key as the only known field. If an
    /// existing Options is passed, its key is overwritten only when field 100 appears.
    /// </summary>
    private static Data.Options Read(Data.Options obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 100:
        {
            if(obj == null)
            {
                Data.Options result = new Data.Options();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Options result = new Data.Options();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Options result = new Data.Options();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// Writes fields 1 to 10 (strings, flags and updateNumber) in order, then each level as a
    /// nested message under field 50, then key under field 100. obj must be non-null; Root's Write
    /// checks each package for null before calling here.
    /// </summary>
    private static void Write(Data.Package obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Package)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Package), obj.GetType());
        if(obj.name != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.name, dest);
        }
        if(obj.display != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.display, dest);
        }
        if(obj.desc != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.desc, dest);
        }
        // unLockCondition and unLockTarget, like the other strings, are written only when
        // non-null. An empty string is still written.
        if(obj.unLockCondition != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.unLockCondition, dest);
        }
        if(obj.unLockTarget != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.unLockTarget, dest);
        }
        if(obj.iap != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.iap, dest);
        }
        if(obj.achieveKey != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.achieveKey, dest);
        }
        if(obj.isRotateMode)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(obj.isRotateMode, dest);
        }
        // updateNumber is left out when it is zero, the same as the int fields in Level.
        if(obj.updateNumber != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.updateNumber, dest);
        }
        if(obj.isDaily)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean(obj.isDaily, dest);
        }
        // Each non-null Level becomes one field-50 entry. Null entries are dropped, so a levels
        // array with nulls reads back shorter, with later levels moved up.
        if(obj.levels != null)
        {
            foreach (Data.Level item in obj.levels)
            {
                if(item != null)
                {
                    // Tag (50 << 3) | 2 = 402, written as the two bytes 0x92 0x03.
                    ProtoBuf.ProtoWriter.WriteFieldHeader(50, ProtoBuf.WireType.String, dest);
                    // StartSubItem reserves the length prefix, Write(Level) fills the body, and
                    // EndSubItem sets the length. The token ties the pair together, so each
                    // StartSubItem must get its matching EndSubItem before the next sibling is
                    // written.
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Uses the same header loop and lazy creation as Read(Level). Strings and scalars take the
    /// last value seen, and levels grow by appending.
    /// </summary>
    private static Data.Package Read(Data.Package obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 1:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // A null from ReadString leaves the existing name untouched, so merging into a Package
            // keeps its old name unless field 1 brings a new one.
            string value = source.ReadString();
            if(value != null)
            {
                obj.name = value;
            }
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.display = value;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.desc = value;
            }
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.unLockCondition = value;
            }
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.unLockTarget = value;
            }
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.iap = value;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.achieveKey = value;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // isRotateMode is written only when true, so a Package passed in with the flag set
            // keeps it unless field 8 is present.
            obj.isRotateMode = source.ReadBoolean();
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // updateNumber is absent on the wire when zero, so reading into a fresh Package leaves
            // it at the constructor's value.
            obj.updateNumber = source.ReadInt32();
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            obj.isDaily = source.ReadBoolean();
            continue;
        }
        case 50:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // levels is appended to the same way as Level.level: existing elements stay first and
            // each new field-50 entry adds one Level after them.
            Data.Level[] oldArray = obj.levels;
            List<Data.Level> newItems = new List<Data.Level>();
            int tail = source.FieldNumber;
            do
            {
                // StartSubItem reads the length prefix and limits the reader to it, so Read(Level)
                // stops at the end of this level. EndSubItem must run before TryReadFieldHeader so
                // the outer limit is restored when looking for the next field-50 header.
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                // Passing null builds a new Level for each entry. Existing levels are never merged
                // into, only kept ahead of the new ones.
                Data.Level item = Read((Data.Level)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(item);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            Data.Level[] value = new Data.Level[oldLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(value, 0);
            newItems.CopyTo(value, oldLen);
            if(value != null)
            {
                obj.levels = value;
            }
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // Unlisted fields are skipped and dropped, as in Read(Level).
            source.SkipField();
            continue;
        }
        }
        // An empty Package message still yields a new Package, so the levels and packages arrays
        // built by the callers contain no nulls from this path.
        if(obj == null)
        {
            Data.Package result = new Data.Package();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// Writes fields 1 to 10 in order, then key under 100. num, rewardCount and updateNumber are
    /// omitted when zero, and strings are omitted when null. obj must be non-null; Root's Write
    /// checks each quest for null first.
    /// </summary>
    private static void Write(Data.Quest obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Quest)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Quest), obj.GetType());
        if(obj.num != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.num, dest);
        }
        if(obj.title != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.title, dest);
        }
        if(obj.desc != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.desc, dest);
        }
        if(obj.completemessage != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.completemessage, dest);
        }
        if(obj.successmethod != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.successmethod, dest);
        }
        if(obj.cleartarget != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.cleartarget, dest);
        }
        if(obj.reward != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.reward, dest);
        }
        // rewardCount of zero is not written, so a reader cannot tell an explicit zero from a
        // missing count.
        if(obj.rewardCount != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.rewardCount, dest);
        }
        if(obj.action != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.action, dest);
        }
        if(obj.updateNumber != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(obj.updateNumber, dest);
        }
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Follows the same pattern as Read(Level): lazy creation on the first field, last value wins
    /// for scalars and strings, and unknown fields are skipped. It never returns null.
    /// </summary>
    private static Data.Quest Read(Data.Quest obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 1:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // num is a plain varint int32, so negative values arrive as the ten-byte sign-extended
            // form the writer produced.
            obj.num = source.ReadInt32();
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.title = value;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.desc = value;
            }
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.completemessage = value;
            }
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.successmethod = value;
            }
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.cleartarget = value;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.reward = value;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // rewardCount keeps its prior value when field 8 is absent, which happens whenever the
            // writer had zero.
            obj.rewardCount = source.ReadInt32();
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.action = value;
            }
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // updateNumber is field 10 here but field 9 in Package, so the numbers are per type
            // and cannot be copied across.
            obj.updateNumber = source.ReadInt32();
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // Unlisted fields are skipped and dropped.
            source.SkipField();
            continue;
        }
        }
        // An empty Quest message still yields a new Quest.
        if(obj == null)
        {
            Data.Quest result = new Data.Quest();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// Writes three single nested messages (options, tutorialdata and userdata under fields 1 to 3)
    /// and then three repeated lists: packages (10), quests (20) and multipackages (30). packages
    /// and multipackages both hold Package, but their different field numbers let the reader keep
    /// them in separate arrays.
    /// </summary>
    private static void Write(Data.Root obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Root)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Root), obj.GetType());
        if(obj.options != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            // options is framed like any nested message. Write(Options) checks for the exact
            // Options type and writes only key.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.options, dest);
            Write(obj.options, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        if(obj.tutorialdata != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.tutorialdata, dest);
            Write(obj.tutorialdata, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        if(obj.userdata != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(obj.userdata, dest);
            Write(obj.userdata, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        // Each non-null Package becomes one field-10 entry, with its levels nested inside it. Null
        // packages are dropped from the output.
        if(obj.packages != null)
        {
            foreach (Data.Package item in obj.packages)
            {
                if(item != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        // Quests use field 20 with the same framing. Null quests are dropped, shortening the array
        // on read.
        if(obj.quests != null)
        {
            foreach (Data.Quest item in obj.quests)
            {
                if(item != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(20, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        // multipackages uses field 30, so reading keeps these packages apart from those in field
        // 10 even though both use Write(Package).
        if(obj.multipackages != null)
        {
            foreach (Data.Package item in obj.multipackages)
            {
                if(item != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(30, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                    Write(item, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
    }
    /// <summary>
    /// Reads Root with the same loop as the other Read overloads. Single nested messages are merged
    /// into the existing objects on obj, while the three lists are appended to.
    /// </summary>
    private static Data.Root Read(Data.Root obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 1:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            // The current options object is passed in, so a Root supplied by the caller, or a
            // second field-1 entry, merges into the existing Options instead of replacing it.
            // Read(Options) creates a new one only when obj.options is null.
            Data.Options value = Read(obj.options, source);
            ProtoReader.EndSubItem(token, source);
            if(value != null)
            {
                obj.options = value;
            }
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            // tutorialdata merges the same way as options. Its key changes only if the nested
            // message carries field 100.
            Data.TutorialData value = Read(obj.tutorialdata, source);
            ProtoReader.EndSubItem(token, source);
            if(value != null)
            {
                obj.tutorialdata = value;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            // userdata is merged the same way; Read(UserData) returns the passed object, or a new
            // one when it was null.
            Data.UserData value = Read(obj.userdata, source);
            ProtoReader.EndSubItem(token, source);
            if(value != null)
            {
                obj.userdata = value;
            }
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // New packages are appended after any already on obj. For example, 1 existing package
            // and 2 consecutive field-10 entries give an array of 3.
            Data.Package[] oldArray = obj.packages;
            List<Data.Package> newItems = new List<Data.Package>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Package item = Read((Data.Package)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(item);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            Data.Package[] value = new Data.Package[oldLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(value, 0);
            newItems.CopyTo(value, oldLen);
            if(value != null)
            {
                obj.packages = value;
            }
            continue;
        }
        case 20:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // Quests are appended the same way. Each quest is read into a new Quest, so existing
            // quests are kept unchanged ahead of the new ones.
            Data.Quest[] oldArray = obj.quests;
            List<Data.Quest> newItems = new List<Data.Quest>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Quest item = Read((Data.Quest)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(item);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            Data.Quest[] value = new Data.Quest[oldLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(value, 0);
            newItems.CopyTo(value, oldLen);
            if(value != null)
            {
                obj.quests = value;
            }
            continue;
        }
        case 30:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // multipackages is built separately from packages, so a field-30 entry never ends up
            // in obj.packages.
            Data.Package[] oldArray = obj.multipackages;
            List<Data.Package> newItems = new List<Data.Package>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Package item = Read((Data.Package)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(item);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            Data.Package[] value = new Data.Package[oldLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(value, 0);
            newItems.CopyTo(value, oldLen);
            if(value != null)
            {
                obj.multipackages = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            // Unlisted fields at the Root level are skipped, including their nested content.
            source.SkipField();
            continue;
        }
        }
        // An empty stream still yields a new Root with every field left at its constructor value.
        if(obj == null)
        {
            Data.Root result = new Data.Root();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// TutorialData carries only key under field 100. A null key writes nothing, leaving an empty
    /// nested message.
    /// </summary>
    private static void Write(Data.TutorialData obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.TutorialData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.TutorialData), obj.GetType());
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Uses the same single-field reader as Read(Options). Any field other than 100 is skipped.
    /// </summary>
    private static Data.TutorialData Read(Data.TutorialData obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 100:
        {
            if(obj == null)
            {
                Data.TutorialData result = new Data.TutorialData();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.TutorialData result = new Data.TutorialData();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.TutorialData result = new Data.TutorialData();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// UserData, like Options and TutorialData, writes only its key under field 100.
    /// </summary>
    private static void Write(Data.UserData obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.UserData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.UserData), obj.GetType());
        if(obj.key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(obj.key, dest);
        }
    }
    /// <summary>
    /// Reads only key, skipping all other fields, and always returns an instance.
    /// </summary>
    private static Data.UserData Read(Data.UserData obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 100:
        {
            if(obj == null)
            {
                Data.UserData result = new Data.UserData();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            string value = source.ReadString();
            if(value != null)
            {
                obj.key = value;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.UserData result = new Data.UserData();
                ProtoReader.NoteObject(result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.UserData result = new Data.UserData();
            ProtoReader.NoteObject(result, source);
            obj = result;
        }
        return obj;
    }
    /// <summary>
    /// Maps a type to its index in knownTypes. Array.IndexOf compares exact types, so any other
    /// type, including a subclass of a known type, gets -1.
    /// </summary>
    protected override int GetKeyImpl(Type type)
    {
        return Array.IndexOf(knownTypes, type);
    }
    /// <summary>
    /// key is the index from GetKeyImpl, and the cast must match the type at that index or an
    /// InvalidCastException is thrown. A key outside 0 to 6 falls through the switch and writes
    /// nothing, with no error.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        switch(key)
        {
        case 0:
        Write((Data.Level)value, dest);
        break;
        case 1:
        Write((Data.Options)value, dest);
        break;
        case 2:
        Write((Data.Package)value, dest);
        break;
        case 3:
        Write((Data.Quest)value, dest);
        break;
        case 4:
        Write((Data.Root)value, dest);
        break;
        case 5:
        Write((Data.TutorialData)value, dest);
        break;
        case 6:
        Write((Data.UserData)value, dest);
        break;
        }
    }
    /// <summary>
    /// value is the existing object to merge into, or null. The caller should use the returned
    /// object, which is a new instance when value was null. A key outside 0 to 6 returns null
    /// without reading anything.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        switch(key)
        {
        case 0:
        return Read((Data.Level)value, source);
        case 1:
        return Read((Data.Options)value, source);
        case 2:
        return Read((Data.Package)value, source);
        case 3:
        return Read((Data.Quest)value, source);
        case 4:
        return Read((Data.Root)value, source);
        case 5:
        return Read((Data.TutorialData)value, source);
        case 6:
        return Read((Data.UserData)value, source);
        default:
        return null;
        }
    }
}
