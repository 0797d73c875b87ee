/*
 * Loads a versioned binary table that maps integer keys to ConnectionSet records, and looks
 * records up by key. ReadFrom accepts only version 1, then reads a count followed by that many key
 * and record pairs.
 */
namespace devDept.Eyeshot.Milling {
    using System;
    using System.Collections.Generic;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed class EntryTable
    {
        private Dictionary<int, ConnectionSet> entries;

        public EntryTable(int version, Dictionary<int, ConnectionSet> entries)
        {
            this.entries = entries;
        }

        /// <summary>
        /// Returns null for an unknown key rather than throwing.
        /// </summary>
        public ConnectionSet FindEntry(int id)
        {
            if (entries.ContainsKey(id))
            {
                ConnectionSet entry = this.entries[id];
                return entry;
            }

            return null;
        }

        public static EntryTable ReadFrom(DataSource source)
        {
            BinaryReader2 reader = source.GetReader();
            Dictionary<int, ConnectionSet> entries = new Dictionary<int, ConnectionSet>();
            int version = reader.ReadCompactInt();
            if (version != 1)
            {
                // Any other version stops loading with an ArgumentException whose message ends
                // with the version that was read.
                throw new ArgumentException(StringTable.Get(-908867492) + version.ToString());
            }

            int count = reader.ReadInt();
            for (int index = 0; index < count; index++)
            {
                int key = reader.ReadInt();
                ConnectionSet entry = ConnectionSet.Read(reader);
                // Indexer assignment lets a repeated key replace the earlier record instead of
                // failing.
                entries[key] = entry;
            }

            EntryTable table = new EntryTable(version, entries);
            return table;
        }
    }
}
