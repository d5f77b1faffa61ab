using System;
using ProtoBuf.Meta;
using ProtoBuf;
using System.Collections.Generic;
using Data;

public sealed class DataBuilder : ProtoBuf.Meta.TypeModel
{
    public DataBuilder() { }
    static readonly Type[] knownTypes = new Type[]{ typeof(Data.Level), typeof(Data.Options), typeof(Data.Package), typeof(Data.Quest), typeof(Data.Root), typeof(Data.TutorialData), typeof(Data.UserData) };
    private static void Write(Data.Level obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Level)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Level), obj.GetType());
        int tmp1 = (int)obj.num;
        if(tmp1 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp1, dest);
        }
        byte[][] tmp2 = (byte[][])obj.level;
        if(tmp2 != null)
        {
            foreach (byte[] tmp3 in tmp2)
            {
                if(tmp3 != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                    ProtoBuf.ProtoWriter.WriteBytes((byte[])tmp3, dest);
                }
            }
        }
        int tmp6 = (int)obj.width;
        if(tmp6 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp6, dest);
        }
        int tmp7 = (int)obj.height;
        if(tmp7 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp7, dest);
        }
        int tmp8 = (int)obj.blockcount;
        if(tmp8 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp8, dest);
        }
        byte[] tmp9 = (byte[])obj.index;
        if(tmp9 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes((byte[])tmp9, dest);
        }
        byte[] tmp10 = (byte[])obj.hinder;
        if(tmp10 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes((byte[])tmp10, dest);
        }
        bool tmp11 = (bool)obj.isRotate;
        if(tmp11)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)tmp11, dest);
        }
        bool tmp12 = (bool)obj.isDouble;
        if(tmp12)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)tmp12, dest);
        }
        bool tmp13 = (bool)obj.isFake;
        if(tmp13)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)tmp13, dest);
        }
        byte[] tmp14 = (byte[])obj.rotateIndex;
        if(tmp14 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteBytes((byte[])tmp14, dest);
        }
        string tmp15 = (string)obj.author;
        if(tmp15 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp15, dest);
        }
        string tmp16 = (string)obj.key;
        if(tmp16 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp16, dest);
        }
    }
    private static Data.Level Read(Data.Level obj, ProtoReader source)
    {
        int num;
        while((num = source.ReadFieldHeader()) > 0)
        switch(num)
        {
        case 1:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp20 = source.ReadInt32();
            obj.num = tmp20;
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            byte[][] oldArray = obj.level;
            List<byte[]> newItems = new List<byte[]>();
            int tail = source.FieldNumber;
            do
            {
                byte[] tmp22 = ProtoReader.AppendBytes((byte[])null, source);
                newItems.Add(tmp22);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            int existingLen = oldLen;
            byte[][] tmp21 = new byte[existingLen + newItems.Count][];
            if(oldLen != 0) oldArray.CopyTo(tmp21, 0);
            newItems.CopyTo(tmp21, existingLen);
            byte[][] tmp2 = tmp21;
            if(tmp2 != null)
            {
                obj.level = tmp2;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp23 = source.ReadInt32();
            obj.width = tmp23;
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp24 = source.ReadInt32();
            obj.height = tmp24;
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp25 = source.ReadInt32();
            obj.blockcount = tmp25;
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            byte[] tmp2 = ProtoReader.AppendBytes((byte[])obj.index, source);
            if(tmp2 != null)
            {
                obj.index = tmp2;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            byte[] tmp2 = ProtoReader.AppendBytes((byte[])obj.hinder, source);
            if(tmp2 != null)
            {
                obj.hinder = tmp2;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            bool tmp31 = source.ReadBoolean();
            obj.isRotate = tmp31;
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            bool tmp32 = source.ReadBoolean();
            obj.isDouble = tmp32;
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            bool tmp33 = source.ReadBoolean();
            obj.isFake = tmp33;
            continue;
        }
        case 11:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            byte[] tmp2 = ProtoReader.AppendBytes((byte[])obj.rotateIndex, source);
            if(tmp2 != null)
            {
                obj.rotateIndex = tmp2;
            }
            continue;
        }
        case 12:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp2 = source.ReadString();
            if(tmp2 != null)
            {
                obj.author = tmp2;
            }
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp2 = source.ReadString();
            if(tmp2 != null)
            {
                obj.key = tmp2;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Level result = new Data.Level();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Level result = new Data.Level();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.Options obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Options)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Options), obj.GetType());
        string tmp57 = (string)obj.key;
        if(tmp57 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp57, dest);
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp67 = source.ReadString();
            if(tmp67 != null)
            {
                obj.key = tmp67;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Options result = new Data.Options();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Options result = new Data.Options();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.Package obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Package)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Package), obj.GetType());
        string tmp68 = (string)obj.name;
        if(tmp68 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp68, dest);
        }
        string tmp69 = (string)obj.display;
        if(tmp69 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp69, dest);
        }
        string tmp70 = (string)obj.desc;
        if(tmp70 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp70, dest);
        }
        string tmp71 = (string)obj.unLockCondition;
        if(tmp71 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp71, dest);
        }
        string tmp72 = (string)obj.unLockTarget;
        if(tmp72 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp72, dest);
        }
        string tmp73 = (string)obj.iap;
        if(tmp73 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp73, dest);
        }
        string tmp74 = (string)obj.achieveKey;
        if(tmp74 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp74, dest);
        }
        bool tmp75 = (bool)obj.isRotateMode;
        if(tmp75)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)tmp75, dest);
        }
        int tmp76 = (int)obj.updateNumber;
        if(tmp76 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp76, dest);
        }
        bool tmp77 = (bool)obj.isDaily;
        if(tmp77)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)tmp77, dest);
        }
        Data.Level[] tmp78 = (Data.Level[])obj.levels;
        if(tmp78 != null)
        {
            foreach (Data.Level tmp79 in tmp78)
            {
                if(tmp79 != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(50, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp79, dest);
                    Write((Data.Level)tmp79, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        string tmp80 = (string)obj.key;
        if(tmp80 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp80, dest);
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp90 = source.ReadString();
            if(tmp90 != null)
            {
                obj.name = tmp90;
            }
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp91 = source.ReadString();
            if(tmp91 != null)
            {
                obj.display = tmp91;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp92 = source.ReadString();
            if(tmp92 != null)
            {
                obj.desc = tmp92;
            }
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp93 = source.ReadString();
            if(tmp93 != null)
            {
                obj.unLockCondition = tmp93;
            }
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp94 = source.ReadString();
            if(tmp94 != null)
            {
                obj.unLockTarget = tmp94;
            }
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp95 = source.ReadString();
            if(tmp95 != null)
            {
                obj.iap = tmp95;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp96 = source.ReadString();
            if(tmp96 != null)
            {
                obj.achieveKey = tmp96;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            bool tmp97 = source.ReadBoolean();
            obj.isRotateMode = tmp97;
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp98 = source.ReadInt32();
            obj.updateNumber = tmp98;
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            bool tmp99 = source.ReadBoolean();
            obj.isDaily = tmp99;
            continue;
        }
        case 50:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            Data.Level[] oldArray = (Data.Level[])obj.levels;
            List<Data.Level> newItems = new List<Data.Level>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Level tmp101 = Read((Data.Level)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(tmp101);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            int existingLen = oldLen;
            Data.Level[] tmp100 = new Data.Level[existingLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(tmp100, 0);
            newItems.CopyTo(tmp100, existingLen);
            Data.Level[] tmp2 = tmp100;
            if(tmp2 != null)
            {
                obj.levels = tmp2;
            }
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp102 = source.ReadString();
            if(tmp102 != null)
            {
                obj.key = tmp102;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Package result = new Data.Package();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Package result = new Data.Package();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.Quest obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Quest)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Quest), obj.GetType());
        int tmp103 = (int)obj.num;
        if(tmp103 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp103, dest);
        }
        string tmp104 = (string)obj.title;
        if(tmp104 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp104, dest);
        }
        string tmp105 = (string)obj.desc;
        if(tmp105 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp105, dest);
        }
        string tmp106 = (string)obj.completemessage;
        if(tmp106 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp106, dest);
        }
        string tmp107 = (string)obj.successmethod;
        if(tmp107 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp107, dest);
        }
        string tmp108 = (string)obj.cleartarget;
        if(tmp108 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp108, dest);
        }
        string tmp109 = (string)obj.reward;
        if(tmp109 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp109, dest);
        }
        int tmp110 = (int)obj.rewardCount;
        if(tmp110 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp110, dest);
        }
        string tmp111 = (string)obj.action;
        if(tmp111 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp111, dest);
        }
        int tmp112 = (int)obj.updateNumber;
        if(tmp112 != default(int))
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32(tmp112, dest);
        }
        string tmp113 = (string)obj.key;
        if(tmp113 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp113, dest);
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp123 = source.ReadInt32();
            obj.num = tmp123;
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp124 = source.ReadString();
            if(tmp124 != null)
            {
                obj.title = tmp124;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp125 = source.ReadString();
            if(tmp125 != null)
            {
                obj.desc = tmp125;
            }
            continue;
        }
        case 4:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp126 = source.ReadString();
            if(tmp126 != null)
            {
                obj.completemessage = tmp126;
            }
            continue;
        }
        case 5:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp127 = source.ReadString();
            if(tmp127 != null)
            {
                obj.successmethod = tmp127;
            }
            continue;
        }
        case 6:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp128 = source.ReadString();
            if(tmp128 != null)
            {
                obj.cleartarget = tmp128;
            }
            continue;
        }
        case 7:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp129 = source.ReadString();
            if(tmp129 != null)
            {
                obj.reward = tmp129;
            }
            continue;
        }
        case 8:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp130 = source.ReadInt32();
            obj.rewardCount = tmp130;
            continue;
        }
        case 9:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp131 = source.ReadString();
            if(tmp131 != null)
            {
                obj.action = tmp131;
            }
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            int tmp132 = source.ReadInt32();
            obj.updateNumber = tmp132;
            continue;
        }
        case 100:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp133 = source.ReadString();
            if(tmp133 != null)
            {
                obj.key = tmp133;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Quest result = new Data.Quest();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Quest result = new Data.Quest();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.Root obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.Root)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.Root), obj.GetType());
        Data.Options tmp134 = (Data.Options)obj.options;
        if(tmp134 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp134, dest);
            Write((Data.Options)tmp134, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Data.TutorialData tmp135 = (Data.TutorialData)obj.tutorialdata;
        if(tmp135 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp135, dest);
            Write((Data.TutorialData)tmp135, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Data.UserData tmp136 = (Data.UserData)obj.userdata;
        if(tmp136 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp136, dest);
            Write((Data.UserData)tmp136, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Data.Package[] tmp137 = (Data.Package[])obj.packages;
        if(tmp137 != null)
        {
            foreach (Data.Package tmp138 in tmp137)
            {
                if(tmp138 != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp138, dest);
                    Write((Data.Package)tmp138, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        Data.Quest[] tmp139 = (Data.Quest[])obj.quests;
        if(tmp139 != null)
        {
            foreach (Data.Quest tmp140 in tmp139)
            {
                if(tmp140 != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(20, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp140, dest);
                    Write((Data.Quest)tmp140, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
        Data.Package[] tmp141 = (Data.Package[])obj.multipackages;
        if(tmp141 != null)
        {
            foreach (Data.Package tmp142 in tmp141)
            {
                if(tmp142 != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(30, ProtoBuf.WireType.String, dest);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem((object)tmp142, dest);
                    Write((Data.Package)tmp142, dest);
                    ProtoBuf.ProtoWriter.EndSubItem(token, dest);
                }
            }
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            Data.Options tmp146 = Read((Data.Options)obj.options, source);
            ProtoReader.EndSubItem(token, source);
            Data.Options tmp2 = (Data.Options)tmp146;
            if(tmp2 != null)
            {
                obj.options = tmp2;
            }
            continue;
        }
        case 2:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            Data.TutorialData tmp147 = Read((Data.TutorialData)obj.tutorialdata, source);
            ProtoReader.EndSubItem(token, source);
            Data.TutorialData tmp2 = (Data.TutorialData)tmp147;
            if(tmp2 != null)
            {
                obj.tutorialdata = tmp2;
            }
            continue;
        }
        case 3:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
            Data.UserData tmp148 = Read((Data.UserData)obj.userdata, source);
            ProtoReader.EndSubItem(token, source);
            Data.UserData tmp2 = (Data.UserData)tmp148;
            if(tmp2 != null)
            {
                obj.userdata = tmp2;
            }
            continue;
        }
        case 10:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            Data.Package[] oldArray = (Data.Package[])obj.packages;
            List<Data.Package> newItems = new List<Data.Package>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Package tmp150 = Read((Data.Package)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(tmp150);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            int existingLen = oldLen;
            Data.Package[] tmp149 = new Data.Package[existingLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(tmp149, 0);
            newItems.CopyTo(tmp149, existingLen);
            Data.Package[] tmp2 = tmp149;
            if(tmp2 != null)
            {
                obj.packages = tmp2;
            }
            continue;
        }
        case 20:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            Data.Quest[] oldArray = (Data.Quest[])obj.quests;
            List<Data.Quest> newItems = new List<Data.Quest>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Quest tmp152 = Read((Data.Quest)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(tmp152);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            int existingLen = oldLen;
            Data.Quest[] tmp151 = new Data.Quest[existingLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(tmp151, 0);
            newItems.CopyTo(tmp151, existingLen);
            Data.Quest[] tmp2 = tmp151;
            if(tmp2 != null)
            {
                obj.quests = tmp2;
            }
            continue;
        }
        case 30:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            Data.Package[] oldArray = (Data.Package[])obj.multipackages;
            List<Data.Package> newItems = new List<Data.Package>();
            int tail = source.FieldNumber;
            do
            {
                ProtoBuf.SubItemToken token = ProtoReader.StartSubItem(source);
                Data.Package tmp154 = Read((Data.Package)null, source);
                ProtoReader.EndSubItem(token, source);
                newItems.Add(tmp154);
            } while (source.TryReadFieldHeader(tail));
            int oldLen = oldArray == null ? 0 : oldArray.Length;
            int existingLen = oldLen;
            Data.Package[] tmp153 = new Data.Package[existingLen + newItems.Count];
            if(oldLen != 0) oldArray.CopyTo(tmp153, 0);
            newItems.CopyTo(tmp153, existingLen);
            Data.Package[] tmp2 = tmp153;
            if(tmp2 != null)
            {
                obj.multipackages = tmp2;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.Root result = new Data.Root();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.Root result = new Data.Root();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.TutorialData obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.TutorialData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.TutorialData), obj.GetType());
        string tmp155 = (string)obj.key;
        if(tmp155 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp155, dest);
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp165 = source.ReadString();
            if(tmp165 != null)
            {
                obj.key = tmp165;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.TutorialData result = new Data.TutorialData();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.TutorialData result = new Data.TutorialData();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    private static void Write(Data.UserData obj, ProtoWriter dest)
    {
        if(obj.GetType() != typeof(Data.UserData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Data.UserData), obj.GetType());
        string tmp166 = (string)obj.key;
        if(tmp166 != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)tmp166, dest);
        }
    }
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
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            string tmp176 = source.ReadString();
            if(tmp176 != null)
            {
                obj.key = tmp176;
            }
            continue;
        }
        default:
        {
            if(obj == null)
            {
                Data.UserData result = new Data.UserData();
                ProtoReader.NoteObject((object)result, source);
                obj = result;
            }
            source.SkipField();
            continue;
        }
        }
        if(obj == null)
        {
            Data.UserData result = new Data.UserData();
            ProtoReader.NoteObject((object)result, source);
            obj = result;
        }
        return obj;
    }
    protected override int GetKeyImpl(Type type)
    {
        return Array.IndexOf(knownTypes, type);
    }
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
