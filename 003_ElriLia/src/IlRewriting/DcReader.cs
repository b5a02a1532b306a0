/*
 * Gives managed, per-element views over fixed-layout native records in an unmanaged byte block,
 * read in place rather than copied. Each sequence or list keeps the block's start pointer, a
 * pointer to its first record and an element count. Enumeration walks indices 0 through count
 * minus one and goes through the indexer, which hands back a new lightweight view object for each
 * element. Each view keeps the block start and a pointer to its own record, and reads fields from
 * memory each time a property is called, so the block must stay allocated and pinned while views
 * are in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IlRewriting
{
    public abstract partial class NativeSequence<TNative, TManaged> : IEnumerable, IEnumerable<TManaged>
        where TNative : struct
    {
        /// <summary>
        /// Marshalled size of one native record, computed once for each closed generic type.
        /// </summary>
        private static readonly ulong _nativeSize = (ulong)Marshal.SizeOf<TNative>();
        protected unsafe byte* _memory;
        protected unsafe byte* _first;
        protected ulong _count;


        /// <summary>
        /// The offset is in bytes from data and the count is in elements; the block start is kept
        /// so that element views can be built against the whole block.
        /// </summary>
        public unsafe NativeSequence(byte* data, ulong offset, ulong count)
        {
            this._memory = data;
            this._first = data + offset;
            this._count = count;
        }


        public ulong Count
        {
            get { return this._count; }
        }


        //IEnumerable
        public IEnumerator<TManaged> GetEnumerator()
        {
            // Goes through the indexer for each index, so each step yields a new view object, not
            // a cached one.
            for (ulong i = 0; i < this._count; i++)
            {
                yield return this[i];
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Turns a raw pointer to one native record into its managed view; derived classes pair the
        /// pointer with the block start.
        /// </summary>
        protected abstract unsafe TManaged Construct(void* ptr);
    }


    public class NativeField
    {
        private unsafe byte* _base;
        private unsafe ContextHolder* _obj;


        public unsafe NativeField(byte* memory, ContextHolder* obj)
        {
            this._base = memory;
            this._obj = obj;
        }


        public unsafe ContextFlags Type
        {
            get
            {
                // On a 64-bit process the flags are read from the Upper part of the record,
                // otherwise from the Lower part.
                if (IntPtr.Size == 8)
                    return this._obj->Upper.Flags;
                else
                    return this._obj->Lower.Flags;
            }
        }
    }


    public class OffsetView
    {
        private unsafe byte* _base;
        private unsafe AddressRange* _obj;


        public unsafe OffsetView(byte* memory, AddressRange* obj)
        {
            this._base = memory;
            this._obj = obj;
        }


        /// <summary>
        /// Read from native memory on every call, so the value reflects any later change to the
        /// block.
        /// </summary>
        public unsafe ulong Offset { get { return this._obj->Offset; } }
    }


    public class PointerView
    {
        private unsafe byte* _base;
        private unsafe StackRange* _obj;


        public unsafe PointerView(byte* memory, StackRange* obj)
        {
            this._base = memory;
            this._obj = obj;
        }
    }


    public class OffsetSequence : NativeSequence<AddressRange, OffsetView>
    {
        public unsafe OffsetSequence(byte* data, ulong offset, ulong count)
            : base(data, offset, count)
        {
        }


        protected override unsafe OffsetView Construct(void* ptr)
        {
            return new OffsetView(this._memory, (AddressRange*)ptr);
        }
    }


    public class NativeFieldList : IIndexedEnumerable<NativeField>, IEnumerable<NativeField>, ICountedEnumerable<NativeField>
    {
        private unsafe byte* _memory;
        private unsafe ContextHolder* _obj;
        private int _count;

        /// <summary>
        /// offset is in bytes from memory, and count is in elements.
        /// </summary>
        public unsafe NativeFieldList(byte* memory, ulong offset, int count)
        {
            this._memory = memory;
            // The record pointer is formed from a byte offset, so the first record need not be
            // aligned to the record size.
            this._obj = (ContextHolder*)(memory + offset);
            this._count = count;
        }

        public unsafe NativeField this[int index]
        {
            get
            {
                // With a count of 3, index 3 or higher throws.
                if (index >= this._count)
                    throw new IndexOutOfRangeException(string.Format("Index {0} out of range {1}", index, this._count));

                // Pointer arithmetic on ContextHolder* steps by whole records: index 2 points 2 *
                // sizeof(ContextHolder) bytes past the first record.
                return new NativeField(this._memory, this._obj + index);
            }
        }


        //IEnumerable
        public IEnumerator<NativeField> GetEnumerator()
        {
            for (int i = 0; i < this._count; i++)
                yield return this[i];
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < this._count; i++)
                yield return this[i];
        }
    }


    public class NativeMemberInfo
    {
        private unsafe byte* _memory;
        private unsafe NativeRecord* _obj;
        private string _name;
        public readonly EntryCollection Declaring;


        public unsafe NativeMemberInfo(byte* memory, NativeRecord* obj, EntryCollection declaring)
        {
            this._memory = memory;
            this._obj = obj;
            this.Declaring = declaring;
            // The record's place in the whole block
            this.Offset = (ulong)((byte*)obj - memory);
        }


        /// <summary>
        /// Read from the record in place on each call.
        /// </summary>
        public unsafe ArchitectureKind Type
        {
            get
            {
                return _obj->Kind;
            }
        }


        /// <summary>
        /// Set once in the constructor; for a record that sits 48 bytes past the block start it is
        /// 48.
        /// </summary>
        public ulong Offset { get; }
    }


    public partial class NativeMemberList : IIndexedEnumerable<NativeMemberInfo>, IEnumerable<NativeMemberInfo>, ICountedEnumerable<NativeMemberInfo>
    {
        private unsafe byte* _memory;
        private unsafe NativeRecord* _obj;
        private int _count;
        private unsafe byte* _begin;


        public int Count
        {
            get { return this._count; }
        }


        public IEnumerator<NativeMemberInfo> GetEnumerator()
        {
            // Yields views for indices 0 through Count minus one through the indexer.
            for (int i = 0; i < this._count; i++)
                yield return this[i];
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < this._count; i++)
                yield return this[i];
        }
    }


    public class NativeCell
    {
        private unsafe byte* _memory;
        private unsafe HeaderOverlay* _obj;
        public unsafe byte* Address;


        public unsafe NativeCell(byte* memory, HeaderOverlay* obj)
        {
            this._memory = memory;
            this._obj = obj;
        }


        /// <summary>
        /// Read directly from the overlaid record each time it is accessed.
        /// </summary>
        public unsafe ulong Value { get { return this._obj->Value; } }
    }


    public class NativeCellSequence : NativeSequence<HeaderOverlay, NativeCell>
    {
        public unsafe NativeCellSequence(byte* data, ulong offset, ulong count)
            : base(data, offset, count)
        {
        }


        /// <summary>
        /// Hands each element pointer to a NativeCell along with the block start.
        /// </summary>
        protected override unsafe NativeCell Construct(void* ptr)
        {
            return new NativeCell(this._memory, (HeaderOverlay*)ptr);
        }
    }
}
