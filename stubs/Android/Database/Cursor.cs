// Stand-in for Android.Database.ICursor: rows of a query over the stand-in contacts provider, held in memory.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject, IDisposable
    {
        int Count { get; }
        int Position { get; }
        int ColumnCount { get; }
        string[] GetColumnNames();
        bool IsAfterLast { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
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
        public int Position => _position;
        public int ColumnCount => _columns.Length;
        public string[] GetColumnNames() => (string[])_columns.Clone();
        public bool IsAfterLast => _position >= _rows.Count;
        public bool MoveToPosition(int position) { _position = Math.Clamp(position, -1, _rows.Count); return _position >= 0 && _position < _rows.Count; }
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToNext() => MoveToPosition(_position + 1);
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
        public int GetColumnIndexOrThrow(string columnName) =>
            GetColumnIndex(columnName) is var i && i >= 0 ? i : throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
        object Cell(int i)
        {
            if (_position < 0 || _position >= _rows.Count) throw new CursorIndexOutOfBoundsException($"Index {_position} requested, with a size of {_rows.Count}");
            return _rows[_position][i];
        }
        public string GetString(int columnIndex) => Cell(columnIndex)?.ToString();
        public int GetInt(int columnIndex) => (int)GetLong(columnIndex);
        public long GetLong(int columnIndex) => Cell(columnIndex) is object v ? Convert.ToInt64(v) : 0;
        public bool IsNull(int columnIndex) => Cell(columnIndex) == null;
        public void Close() { }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.Exception
    {
        public CursorIndexOutOfBoundsException(string message) : base(message) { }
    }
}
