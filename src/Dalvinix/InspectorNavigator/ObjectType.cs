/*
 * Lists kinds of object, with None as the default zero value.
 */
using System;
using UnityEngine;

namespace Dalvinix.InspectorNavigator
{
    /// <summary>
    /// Members are numbered from zero in declaration order, so reordering them changes any stored
    /// values.
    /// </summary>
    [Serializable]
    public enum ObjectType
    {
        None,
        Asset,
        Instance,
        Folder,
        Scene,
        ProjectSettings,
        TextAssets,
        InspectorBreadcrumbs,
        AssetStoreAssetInspector,
    }
}
