namespace Assets.Scripts
{
    /// <summary>
    /// Fixed and Rotatable cells keep their slot when a level is shuffled and can't be dragged.
    /// </summary>
    public enum Mode
    {
        Normal,
        Rotatable,
        Fixed,
    }

    /// <summary>
    /// The first three are the colours that Paint picks from; None is a pin with no colour.
    /// </summary>
    public enum ShapeColor
    {
        Green,
        Blue,
        Red,
        Yellow,
        None,
    }

    /// <summary>
    /// The parts of every board, in the order of the keys of each parts file: the editor's shape
    /// combo box is filled from this enum and selected by key index.
    /// </summary>
    public enum Shape
    {
        None,
        Line,
        Curve,
        Stub,
        Fork,
        Cross,
    }

    /// <summary>
    /// Square sides in pin order, each a further quarter turn clockwise. The names match the first
    /// four of FlatHexSide, which the editor's side combo box lists for every board.
    /// </summary>
    public enum Side
    {
        Right,
        Down,
        Left,
        Up,
    }

    public enum FlatHexSide
    {
        Right,
        Down,
        Left,
        Up,
        H,
        X,
    }

    public enum FlatTriSide
    {
        Right,
        Down,
        Left,
    }

    /// <summary>
    /// The triangle parts, in the order of the keys of tri-parts; the same names as Shape, so the
    /// editor's shape combo box serves triangle boards too.
    /// </summary>
    public enum FlatTriShape
    {
        None,
        Line,
        Curve,
        Stub,
        Fork,
        Cross,
    }

    public enum GridShape
    {
        Square,
        Hexagon,
        Triangle,
    }

    public enum GridForm
    {
        Rectangle,
        Hexagon,
    }
}

// FlatHexGrid.cs and FlatTriGrid.cs name these namespaces; nothing they use stands in them.
namespace Domain
{
}

namespace Assets.Scripts.Domain.PartPicker
{
}

namespace Assets.Scripts.Constructor
{
}
