/*
 * Adds no members and inherits all of its behaviour from WordAbstractBehaviour, making it a
 * concrete type.
 */
using UnityEngine;
using Vuforia;

namespace Vuforia
{
    public class WordBehaviour : WordAbstractBehaviour
    {
    }
}
