// Stand-in for the 2D Toolkit (tk2d) runtime, written from this project's callers: sprites keep the
// name SetSprite gave them, their colour and scale; art is a blank placeholder definition. A text
// mesh keeps its text and estimates a string's bounds from its length. tk2dUIItem raises OnDown,
// OnRelease and OnClick when the host clicks it. Nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    public Vector2 texelSize = new Vector2(1, 1);
    public Vector3[] untrimmedBoundsData = {Vector3.zero, new Vector3(256, 256, 0)};
}

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private string spriteName = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public tk2dSpriteDefinition CurrentSprite => new tk2dSpriteDefinition {name = spriteName};

    public void SetSprite(string name) => spriteName = name;
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
    private const float CharWidth = 20, LineHeight = 32;

    public string text = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public Bounds GetEstimatedMeshBoundsForString(string str) =>
        new Bounds(Vector3.zero, new Vector3((str ?? "").Length * CharWidth * scale.x, LineHeight * scale.y, 0));
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnRelease;
    public event Action OnClick;

    /// <summary>The host's tap on the item: down, release, click, while it is active.</summary>
    public void Click()
    {
        if (!isActiveAndEnabled) return;
        OnDown?.Invoke();
        OnRelease?.Invoke();
        OnClick?.Invoke();
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    public float Value;
}

public class tk2dUIDragItem : MonoBehaviour
{
}

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 1080;
    public int nativeResolutionHeight = 1920;

    public static tk2dCamera Instance => FindObjectOfType<tk2dCamera>();
}
