/*
 * Represents one lookup value with Id, Name, Code and optional ExtraData; entries are compared
 * field by field and shown as their Name.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    [Serializable]
    public class LookupEntry
    {
        public string Name;
        public string Code;
        public string Id;
        public string ExtraData;

        public LookupEntry()
        {
            // ExtraData is left null here, as it is in the two- and three-argument constructors.
            this.Id = string.Empty;
            this.Name = string.Empty;
            this.Code = string.Empty;
        }

        public LookupEntry(string id, string name)
        {
            this.Id = id;
            this.Name = name;
            this.Code = string.Empty;
        }
        public LookupEntry(string id, string name, string code)
        {
            this.Id = id;
            this.Name = name;
            this.Code = code;
        }
        public LookupEntry(string id, string name, string code, string extraData)
        {
            this.Id = id;
            this.Name = name;
            this.Code = code;
            this.ExtraData = extraData;
        }


        /// <summary>
        /// Compares all four fields; isIdentical below runs the same check without Id, so two
        /// entries that differ only in Id are identical but not equal.
        /// </summary>
        public bool isEqual(LookupEntry obj)
        {
            if (Id.IsNotEqualTo(obj.Id)) return false;
            if (Name.IsNotEqualTo(obj.Name)) return false;
            if (Code.IsNotEqualTo(obj.Code)) return false;
            if (ExtraData.IsNotEqualTo(obj.ExtraData)) return false;

            return true;
        }

        public bool isIdentical(LookupEntry obj)
        {
            if (Name.IsNotEqualTo(obj.Name)) return false;
            if (Code.IsNotEqualTo(obj.Code)) return false;
            if (ExtraData.IsNotEqualTo(obj.ExtraData)) return false;

            return true;
        }

        public static implicit operator string(LookupEntry n)
        {
            // Converting a null entry throws NullReferenceException.
            return n.Name;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsEmpty()
        {
            // An entry is empty when its Id is null or whitespace-only, whatever the other fields
            // hold.
            return Id.IsInValid();
        }
    }
}
