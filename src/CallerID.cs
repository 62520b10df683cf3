/*
 * Empty type; Serializable lets the binary formatter write and read it.
 */
using System;

namespace CallerIDObjects
{
    [Serializable]
    public class CallerID
    {
    }
}
