/*
 * Native layout structs and enums, plus two indexers that turn a position into a record read
 * straight out of unmanaged memory by pointer arithmetic.
 */
using System;
using System.Collections.Generic;

namespace IlRewriting
{
    public enum ContextFlags
    {
    }


    public enum ArchitectureKind
    {
    }


    /// <summary>
    /// One context entry; ContextHolder keeps the 64-bit (Upper) and the 32-bit (Lower) one.
    /// </summary>
    public struct ContextEntry
    {
        public ContextFlags Flags;
    }


    public struct ContextHolder
    {
        public ContextEntry Upper;
        public ContextEntry Lower;
    }


    public struct AddressRange
    {
        public ulong Offset;
    }


    public struct StackRange
    {
    }


    public struct HeaderOverlay
    {
        public ulong Value;
    }


    public struct NativeRecord
    {
        public ArchitectureKind Kind;
    }


    public interface IIndexedEnumerable<T> : IEnumerable<T>
    {
    }


    public interface ICountedEnumerable<T> : IEnumerable<T>
    {
    }


    /// <summary>
    /// The list a member was read from.
    /// </summary>
    public abstract class EntryCollection
    {
    }


    public abstract partial class NativeSequence<TNative, TManaged>
    {
        public unsafe TManaged this[ulong index]
        {
            get
            {
                // The index is unsigned, so only the upper bound needs checking.
                if (index >= this._count)
                    throw new IndexOutOfRangeException(string.Format("Index {0} out of range {1}", index, this._count));

                // The record's address is _first advanced by index times the record size; index 2
                // with _nativeSize 24 gives _first + 48.
                return Construct(this._first + index * _nativeSize);
            }
        }
    }


    public partial class NativeMemberList : EntryCollection
    {
        /// <summary>
        /// offset is in bytes from memory, and count is in records.
        /// </summary>
        public unsafe NativeMemberList(byte* memory, ulong offset, int count)
        {
            // The base pointer is kept apart from _begin so that each member built by the indexer
            // still receives the start of the whole block.
            this._memory = memory;
            // The offset is counted in bytes, so it is added to the byte pointer before the cast
            // to a record pointer.
            this._begin = memory + offset;
            this._obj = (NativeRecord*)this._begin;
            this._count = count;
        }


        public unsafe NativeMemberInfo this[int index]
        {
            get
            {
                if (index >= this._count)
                    throw new IndexOutOfRangeException(string.Format("Index {0} out of range {1}", index, this._count));

                // Typed pointer arithmetic steps by whole records: index 3 lands 3 *
                // sizeof(NativeRecord) bytes past _begin. The base pointer and this list are
                // passed along with the record.
                return new NativeMemberInfo(this._memory, this._obj + index, this);
            }
        }
    }
}
