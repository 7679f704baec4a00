/*
 * Declares an empty class in the AssemblyCSharp namespace.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class EmptyClass
    {
    }
}
