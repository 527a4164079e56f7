/*
 * Key-value settings store with string, int, DateTime and bool accessors. The typed reads and
 * writes use nullable types, so each one can carry no value.
 */
using System;

namespace Brirolin.Shared.Interfaces
{
    public interface ISettingsService
    {
        string Read(string key);
        void Write(string key, string val);
        int? ReadInt(string key);
        void WriteInt(string key, int? val);
        DateTime? ReadDateTime(string key);
        void WriteDateTime(string key, DateTime? val);
        bool? ReadBool(string key);
        void WriteBool(string key, bool? val);
        void Remove(string key);
    }
}
