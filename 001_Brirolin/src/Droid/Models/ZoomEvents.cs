/*
 * Holds a list of MarshalledEvent items with a selected index and an integer set.
 */
using System.Collections.Generic;

namespace Brirolin.Droid.Models
{
    internal class ZoomEvents
    {
        public int SelectedItem { get; set; }
        public List<MarshalledEvent> Events { get; set; }
        public ISet<int> SelectedItemDay { get; set; }
    }
}
