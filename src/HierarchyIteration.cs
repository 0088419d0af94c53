/*
 * Names three ways to walk an object hierarchy: through parents, at a flat level, or through
 * children.
 */
using UnityEngine;

public enum HierarchyIteration
{
    Parents = 0,
    Flats,
    Childs,
}
