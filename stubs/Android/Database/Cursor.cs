// Stand-in for Android.Database.ICursor: rows of a query over the stand-in contacts provider, held in memory.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject, IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
    }

    sealed class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows;
        int _position = -1;

        public ListCursor(string[] columns, List<object[]> rows) { _columns = columns; _rows = rows; }

        public int Count => _rows.Count;
        bool MoveTo(int position) { _position = Math.Clamp(position, -1, _rows.Count); return _position >= 0 && _position < _rows.Count; }
        public bool MoveToFirst() => MoveTo(0);
        public bool MoveToNext() => MoveTo(_position + 1);
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        object Cell(int i)
        {
            if (_position < 0 || _position >= _rows.Count) throw new CursorIndexOutOfBoundsException($"Index {_position} requested, with a size of {_rows.Count}");
            return _rows[_position][i];
        }

        public string GetString(int columnIndex) => Cell(columnIndex)?.ToString();
        public long GetLong(int columnIndex) => Cell(columnIndex) is object v ? Convert.ToInt64(v) : 0;
        public bool IsNull(int columnIndex) => Cell(columnIndex) == null;
        /// <summary>
        /// Close does nothing in this stub, so rows stay readable afterwards, unlike Android, where
        /// closing releases the cursor and leaves it invalid.
        /// </summary>
        public void Close() { }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.Exception
    {
        public CursorIndexOutOfBoundsException(string message) : base(message) { }
    }
}
