/*
 * Converts both ways between an integer day offset and a local DateTime.
 */
using System;

namespace Brirolin.Shared.Utilities
{
    public interface IDayOffsetConverter
    {
        DateTime ConvertToLocalTime(int offset);
        int ConvertFromLocalTime(DateTime dateTime);
    }
}
