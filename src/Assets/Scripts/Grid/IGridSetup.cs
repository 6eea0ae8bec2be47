using System;
using System.Collections.Generic;
using Assets.Scripts.Domain;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    /// <summary>One board of any grid shape, as Main, the mouse handlers and the constructor use it.</summary>
    public interface IGridSetup
    {
        int Width { get; }
        int Height { get; }
        int FormSide { get; }
        GridForm Form { get; }
        GridShape GridShape { get; }
        Type SideEnumType { get; }
        JsonPuzzleParts Parts { get; }
        bool HasAnyHighlight { get; }
        PuzzleCell FirstHighlightedCell { get; }

        bool Contains(Vector3 worldPosition);
        PuzzleCell GetCell(Vector3 worldPosition);
        PuzzleCell GetCellByFlatIndex(int index);
        List<PuzzleCell> GetCells();
        void ForEachCell(Action<PuzzleCell> action);
        List<int> GetPuzzleCellIndexes(JsonLevel level);
        List<int> GetFixedCellIndexes(JsonLevel level);
        List<JsonCell> ToJsonCells();
        void SaveAsJsonDictionary();
        void FillWithSaved();
        void FillWithJsonCell(PuzzleCell cell, JsonCell tpl);
        void Reset();
        void HiglightOff();
        void DisableNeighbourPinSprites(Vector3 worldPosition);

        /// <summary>Runs callback and returns true when every cell is connected.</summary>
        bool CheckConnections(Action callback);

        void CheckColorsInEditor();
        void GenerateAll();
        void Paint(Dictionary<string, ShapeColor> paintedSet, int count);
        void OpenColorPaleteInEditor();
        void CloseColorPaleteInEditor();
        void NarrowBuild(ConstructorGrid constructorGrid);

        /// <summary>Builds the constructor's board of this grid shape under root.</summary>
        IGridSetup BuildGrid(GameObject root);
    }
}
