/*
 * An empty marker attribute for serialized fields; it carries no data.
 */
using UnityEngine;

public class SortingLayerAttribute : PropertyAttribute
{
}
