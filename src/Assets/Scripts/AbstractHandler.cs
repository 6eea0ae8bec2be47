/*
 * Gives handlers shortcuts to the grid setup and root object held by Main.Instance.
 */
using Gamelogic;
using UnityEngine;
using Assets.Scripts.Grid;

namespace Assets.Scripts
{
    public class AbstractHandler
    {
        public IGridSetup gridSetup { get { return Main.Instance.gridSetup; } }
        public GameObject root { get { return Main.Instance.root; } }
    }
}
