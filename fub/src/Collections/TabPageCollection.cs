/*
 * Keeps Tab objects in the inherited List, with typed add, remove, insert, indexed lookup and
 * position search.
 */
using System;
using fub.Controls;

namespace fub.Collections {
  public class TabPageCollection : CollectionWithEvents {
    public Tab Add(Tab value) {
      List.Add(value);
      return value;
    }

    public void Remove(Tab value) {
      List.Remove(value);
    }

    public void Insert(int index, Tab value) {
      // An index at or past Count appends, e.g. with 3 tabs Insert(7, t) puts t at index 3.
      if (Count <= index) {
        List.Add(value);
        return;
      }
      List.Insert(index, value);
    }

    public Tab this[int index] {
      get {
        return this.List[index] as Tab;
      }
    }

    public int IndexOf(Tab value) {
      return this.List.IndexOf(value);
    }
  }
}
