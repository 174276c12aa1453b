/*
 * Base for managed wrappers around native list handles, reading size and elements through native
 * callbacks supplied by the derived class. One constructor asks native code to create a list and
 * keeps a delete callback, so Dispose or the finalizer destroys that list. The other constructor
 * wraps an existing handle with no delete callback, so disposing only clears the handle.
 * VuGenericTypedList adds a conversion from each native element to a managed element on top of the
 * base indexer.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Vuforia
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal abstract class VuGenericList<TElement> : IDisposable
    {
        protected delegate VuResult CreateListDelegate(out IntPtr listHandle);
        protected delegate VuResult DeleteListDelegate(IntPtr listHandle);
        protected delegate VuResult GetListElementDelegate(IntPtr listHandle, int index, out TElement nativeElement);
        protected delegate VuResult GetListSizeDelegate(IntPtr listHandle, out int size);

        protected IntPtr mNativeHandle = IntPtr.Zero;

        private readonly GetListSizeDelegate mGetSize;
        private readonly GetListElementDelegate mGetElement;
        private readonly DeleteListDelegate mDeleteList;

        public IntPtr NativeHandle => mNativeHandle;

        /// <summary>
        /// Asks native code on each read and caches nothing, so the value reflects the list at the
        /// moment of the call. A FAILED result throws.
        /// </summary>
        public int Size
        {
            get
            {
                int size;
                if (mGetSize(mNativeHandle, out size) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve list size");
                return size;
            }
        }

        /// <summary>
        /// No bounds check happens on the managed side, so an index the native getter rejects
        /// surfaces only as the FAILED exception.
        /// </summary>
        public TElement this[int index]
        {
            get
            {
                TElement nativeElement;
                if (mGetElement(mNativeHandle, index, out nativeElement) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve list element");
                return nativeElement;
            }
        }

        protected VuGenericList(
            CreateListDelegate createList,
            GetListSizeDelegate getSize,
            GetListElementDelegate getElement,
            DeleteListDelegate deleteList)
        {
            // The create call writes the handle before its result is checked. The callbacks are
            // stored only after success, so a failed creation throws before the constructor
            // finishes.
            if (createList(out mNativeHandle) == VuResult.FAILED)
                throw new Exception("Failed to create list");

            mGetSize = getSize;
            mGetElement = getElement;
            mDeleteList = deleteList;
        }

        protected VuGenericList(
            IntPtr nativeHandle,
            GetListSizeDelegate getSize,
            GetListElementDelegate getElement)
        {
            mNativeHandle = nativeHandle;

            mGetSize = getSize;
            mGetElement = getElement;
        }

        ~VuGenericList()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the native delete at most once per list, because clearing the handle afterwards
        /// makes later calls return early. The disposing flag does not change behaviour, and a list
        /// wrapped from an existing handle skips the native delete.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (mNativeHandle == IntPtr.Zero)
                return;

            if (mDeleteList != null)
                mDeleteList(mNativeHandle);

            mNativeHandle = IntPtr.Zero;
        }
    }

    [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal abstract class VuGenericTypedList<TElement, TNative> : VuGenericList<TNative>
    {
        protected abstract TElement GetElement(TNative nativeElement);

        /// <summary>
        /// Hides the base indexer by fetching the raw native element and passing it through
        /// GetElement, so each access produces a freshly converted value.
        /// </summary>
        public new TElement this[int index]
        {
            get { return GetElement(base[index]); }
        }

        protected VuGenericTypedList(
            CreateListDelegate createList,
            GetListSizeDelegate getSize,
            GetListElementDelegate getElement,
            DeleteListDelegate deleteList)
            : base(createList, getSize, getElement, deleteList)
        {
        }

        protected VuGenericTypedList(
            IntPtr nativeHandle,
            GetListSizeDelegate getSize,
            GetListElementDelegate getElement)
            : base(nativeHandle, getSize, getElement)
        {
        }
    }
}
