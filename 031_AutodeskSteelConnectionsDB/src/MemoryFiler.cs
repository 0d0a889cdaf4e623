/*
 * Keeps named int, double and string values in memory and records which existing keys took a new
 * value. WriteItem updates both tables, and UpdateFrom and SetChanges write through it, except
 * when UpdateFrom fills an empty filer by copying. GetChanges and SetChanges share the record
 * format "length;type;key=value;", so the text from one can be replayed by the other.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.SteelConnectionsDB
{
  class MemoryFiler : IFiler, IDisposable
  {
    public void
    UpdateFrom(
      IFiler   other
    )
    {
      if (null == other)
        return;

      // An empty filer copies the source's items without comparing them. It therefore takes the
      // source's change table as well, or starts with an empty one if the source is not a
      // MemoryFiler.
      if (1 > _data.Count)
      {
        _data = new Dictionary<string, object>(other.GetItems());

        // Use changed data from the modified copy if we have something inside.
        var dataCopy = other as MemoryFiler;
        if(null != dataCopy)
          _changedData = new Dictionary<string, object>(dataCopy.GetChangesData());
        else
          _changedData = new Dictionary<string, object>();
      }
      else
      {
        // When values already exist, each incoming item goes through WriteItem, so any differing
        // value is recorded as a change.
        var items = other.GetItems();
        foreach (var item in items)
          WriteItem(item.Value, item.Key);
      }

      _nVersion = other.ReadVersion();
    }

    /// <summary>
    /// Builds one record per changed key. For example, an int 12 under "ab" gives "9;n;ab=12;".
    /// </summary>
    public string
    GetChanges()
    {
      string  retChanges  = "";
      foreach (var item in _changedData)
      {
        var key   = item.Key;
        var value = item.Value;
        var charValueType   = "";
        var strvalue        = "";

        if( value is int )
        {
          charValueType = "n";
          strvalue      = ((int)value).ToString();
        }
        else if( value is double )
        {
          charValueType = "d";
          strvalue      = $"{value:0.######}"; // need to reduce accuracy as there are constant issues with double trailing digits after saving.
        }
        else if( value is string )
        {
          charValueType = "s";
          strvalue      = value as string;
        }
        else
        {
          SCAssert.Assert(false, "Unknown joint data type");
        }

        // Counts the characters from the semicolon after the number through the closing semicolon.
        // For "ab" and "12" that is 2+1+2+4 = 9, and SetChanges uses this count to find where the
        // value ends.
        var inLength    = key.Length + 1 + strvalue.Length + 4;

        // make changes ready
        retChanges += $"{inLength.ToString()};{charValueType};{key}={strvalue};";
      }
      return retChanges;
    }
    /// <summary>
    /// Returns true only if every record decodes, and an empty string returns false. On the first
    /// bad record it stops, but records decoded before it stay written.
    /// </summary>
    public bool
    SetChanges( string strChanges )
    {
      bool          ret     = false;
      var length  = strChanges.Length;
      var pos     = 0;

      do
      {
        var           changes = strChanges;
        var semicolon = changes.IndexOf(';', pos);
        if (semicolon > 0)
        {
          var strremain = changes.Substring(pos, semicolon - pos);
          var inlength  = 0;
          if (int.TryParse(strremain, out inlength))
          {
            pos = semicolon+1;
            int end = semicolon;

            var charvyp = changes.Substring(pos, 1);
            pos += 2;

            var equal = changes.IndexOf('=', pos);
            // For "9;n;ab=12;", end is 1 and '=' is at 6. The gap of 5 must fall inside the record
            // length of 9.
            if (equal > 0 && (equal - end) < inlength)
            {
              ret = true;
              var key = changes.Substring(pos, equal - pos);
              pos     = equal+1;
              // The value is cut by length rather than by searching for ';', so a string value may
              // contain semicolons. In the example it spans 1+9-7-1 = 2 characters.
              var value = changes.Substring(pos, end + inlength - pos-1);
              // Moves to just past the closing semicolon, where the next record's length starts.
              pos = end + inlength;
                    
              if (charvyp.CompareTo("n") == 0)
              {
                var num = int.Parse(value);
                WriteItem(num, key);
              }
              else if (charvyp.CompareTo("d") == 0)
              {
                var num = double.Parse(value);
                WriteItem(num, key);
              }
              else if (charvyp.CompareTo("s") == 0)
              {
                WriteItem(value, key);
              }
              else
              {
                ret = false;
                SCAssert.Assert(false, "Unknown joint data type");
                break;
              }
            }
            else
            {
              ret = false;
              SCAssert.Assert(false, "Failed to decode joint changes");
              break;
            }
          }
          else
          {
            ret = false;
            break;
          }
        }
        else
        {
          ret = false;
          break;
        }
      }
      while (length > pos);

      return ret;
    }
    public void
    ClearChanges()
    {
      _changedData.Clear();
    }

    public Dictionary<string, object>
    GetItems()
    {
      return _data;
    }
    public Dictionary<string, object>
    GetChangesData()
    {
      return _changedData;
    }

    public int
    Length()
    {
      return _data.Count;
    }

    public object
    ReadItem(
      string  itemName
    )
    {
      object ret = null;
      _data.TryGetValue(itemName, out ret);
      return ret;
    }
    public int
    ReadVersion()
    {
      return _nVersion;
    }
    /// <summary>
    /// A change is recorded only when the key already exists with a different value. The first
    /// write of a key goes into the data table alone.
    /// </summary>
    public void
    WriteItem(
           object   value
      ,     string   itemName
    )
    {
      var   item  = ReadItem(itemName);
      if (null != item)
      {
        if(item is double &&  value is double)
        {
          var dif = (double)item - (double)value;
          // Doubles count as changed only when they differ by more than 0.001. For example, 2.0 to
          // 2.0005 is not recorded, but 2.0 to 2.002 is.
          if (dif * dif > 1e-6)
            _changedData[itemName] = value;
        }
        else if (!item.Equals(value))
          _changedData[itemName] = value;
      }
      _data[itemName] = value;
    }

    public void
    WriteVersion(
      int   nVersion
    )
    {
      _nVersion = nVersion;
    }

    private Dictionary<string, object>  _changedData  = new Dictionary<string, object>();
    private Dictionary<string, object>  _data         = new Dictionary<string, object>();
    private int                         _nVersion     = 0;

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// Drops both tables, and the flag turns any repeated call into a no-op.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        _changedData = null;
        _data        = null;
        disposedValue = true;
      }
    }

    ~MemoryFiler()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(false);
    }

    public void Dispose()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    #endregion
  }
}
