/*
 * Declares an empty class with no fields, members or behavior.
 */
using LevelObjects;
using UnityEngine;

namespace Assets.Scripts.LevelObjects.Interactors
{
    class InteractorMassHeal
    {
    }
}
