using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
  /// <summary>
  /// Compare two items  using an ordinal index.
  /// </summary>
  internal class IndexOfComparer : IComparer<ViewEntity>, System.Collections.IComparer
  {
    private readonly IList<ViewEntity> _container;

    private readonly bool _invert;

    /// <summary>
    /// Constructs the comparer to sort by ordinal
    /// </summary>
    /// <param name="container">The list whose order defines the comparison.</param>
    /// <param name="invert">Whether to sort in descending order.</param>
    public IndexOfComparer(IList<ViewEntity> container, bool invert = false)
    {
      _container = container;
      _invert = invert;
    }

    /// <summary>
    /// Compares by the position of the items within the container.
    /// </summary>
    public int Compare(object x, object y)
    {
      ViewEntity xColumn = x as ViewEntity;
      ViewEntity yColumn = y as ViewEntity;
      return Compare(xColumn, yColumn);
    }

    /// <summary>
    /// Compares by the position of the items within the container.
    /// </summary>
    public int Compare(ViewEntity x, ViewEntity y)
    {
      // Descending order just negates the ascending result.
      if (!_invert)
      {
        return CompareAscending(x, y);
      }
      return -CompareAscending(x, y);
    }
    private int CompareAscending(ViewEntity x, ViewEntity y)
    {
      if (x == null && y == null)
      {
        return 0;
      }

      // Null sorts before any item.
      if (x == null && y != null)
      {
        return -1;
      }

      if (x != null && y == null)
      {
        return 1;
      }

      // Items missing from the container sort before contained ones and compare equal among
      // themselves.
      if (!_container.Contains(x) && !_container.Contains(y))
      {
        return 0;
      }

      if (_container.Contains(x) && !_container.Contains(y))
      {
        return 1;
      }

      if (!_container.Contains(x) && _container.Contains(y))
      {
        return -1;
      }

      // The index difference keeps the container's order; for example indices 4 and 1 give 3,
      // placing x after y.
      return _container.IndexOf(x) - _container.IndexOf(y);
    }
  }
}
