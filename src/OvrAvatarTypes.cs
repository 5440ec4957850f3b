/*
 * Managed mirrors of the native avatar library's types for interop: enums, flag sets and structs
 * whose fields follow declared order, as C# structs do by default, so the order must match the
 * native layout. Pointers to render components, buffers, texture data and joint names are raw
 * IntPtr values into native memory, while meshes, textures and messages carry 64-bit IDs. The two
 * delegates are the shapes of callbacks for a loaded asset and for a specification pointer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Receives the OvrAvatarAsset that was reported as loaded.
/// </summary>
public delegate void assetLoadedCallback(OvrAvatarAsset asset);

/// <summary>
/// Receives the specification as a raw native pointer, not as a managed object.
/// </summary>
public delegate void specificationCallback(IntPtr specification);

/// <summary>
/// Count comes after the real members, so its value, 2, is the number of asset types; the other
/// Count members work the same way.
/// </summary>
public enum ovrAvatarAssetType
{
    Mesh,
    Texture,
    Count
}

public struct ovrAvatarBaseComponent
{
    public Vector3 basePosition;
    public IntPtr renderComponent;
}

public struct ovrAvatarBodyComponent
{
    public ovrAvatarTransform leftEyeTransform;
    public ovrAvatarTransform rightEyeTransform;
    public ovrAvatarTransform centerEyeTransform;
    public IntPtr renderComponent;
}

/// <summary>
/// Each value is a single bit, so pressed buttons combine with bitwise OR; for example, One |
/// Joystick gives 0x0009.
/// </summary>
[Flags]
public enum ovrAvatarButton
{
    One = 0x0001,
    Two = 0x0002,
    Three = 0x0004,
    Joystick = 0x0008
}

/// <summary>
/// All is -1, which has every bit set, so it includes Body, Hands, Base and any higher bit.
/// </summary>
[Flags]
public enum ovrAvatarCapabilities
{
    Body = 0x0001,
    Hands = 0x0002,
    Base = 0x0004,
    All = -1
}

public struct ovrAvatarComponent
{
    public ovrAvatarTransform transform;
    public uint renderPartCount;
    public IntPtr renderParts;
    /// <summary>
    /// Marshaled as a pointer to a null-terminated ANSI string rather than as a managed string.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)]
    public string name;
}

public struct ovrAvatarControllerComponent
{
    public ovrAvatarHandInputState inputState;
    public IntPtr renderComponent;
}

public struct ovrAvatarHandComponent
{
    public ovrAvatarHandInputState inputState;
    public IntPtr renderComponent;
}

public enum ovrAvatarHandGesture
{
    Default,
    GripSphere,
    GripCube,
    Count
}

public enum ovrAvatarMaterialLayerBlendMode
{
    Add,
    Multiply,
    Count
}

public enum ovrAvatarMaterialLayerSampleMode
{
    Color,
    Texture,
    TextureSingleChannel,
    Parallax,
    Count
}

public enum ovrAvatarMaterialMaskType
{
    None,
    Positional,
    ViewReflection,
    Fresnel,
    Pulse,
    Count
}

public struct ovrAvatarMeshAssetData
{
    public uint vertexCount;
    public IntPtr vertexBuffer;
    public uint indexCount;
    public IntPtr indexBuffer;
    /// <summary>
    /// The bind pose is embedded by value, so it adds three fixed 64-entry arrays to this struct's
    /// native size.
    /// </summary>
    public ovrAvatarSkinnedMeshPose skinnedBindPose;
}

public enum ovrAvatarMessageType
{
    AvatarSpecification,
    AssetLoaded,
    Count
}

public struct ovrAvatarMessage_AssetLoaded
{
    public UInt64 assetID;
    public IntPtr asset;
}

public struct ovrAvatarMessage_AvatarSpecification
{
    public IntPtr avatarSpec;
    public UInt64 oculusUserID;
}

public enum ovrAvatarRenderPartType
{
    SkinnedMeshRender,
    SkinnedMeshRenderPBS,
    ProjectorRender,
    Count
}

public struct ovrAvatarRenderPart_ProjectorRender
{
    public ovrAvatarTransform localTransform;
    public uint componentIndex;
    public uint renderPartIndex;
    public ovrAvatarMaterialState materialState;
}

public struct ovrAvatarRenderPart_SkinnedMeshRender
{
    public ovrAvatarTransform localTransform;
    public ovrAvatarVisibilityFlags visibilityMask;
    public UInt64 meshAssetID;
    public ovrAvatarMaterialState materialState;
    public ovrAvatarSkinnedMeshPose skinnedPose;
}

/// <summary>
/// Unlike the plain skinned render part, this variant has no material state and carries albedo and
/// surface texture asset IDs instead.
/// </summary>
public struct ovrAvatarRenderPart_SkinnedMeshRenderPBS
{
    public ovrAvatarTransform localTransform;
    public ovrAvatarVisibilityFlags visibilityMask;
    public UInt64 meshAssetID;
    public UInt64 albedoTextureAssetID;
    public UInt64 surfaceTextureAssetID;
    public ovrAvatarSkinnedMeshPose skinnedPose;
}

/// <summary>
/// Each array is marshaled inline as exactly 64 entries, and jointCount is stored separately;
/// jointNames holds native pointers, not managed strings.
/// </summary>
public struct ovrAvatarSkinnedMeshPose
{
    public int jointCount;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public ovrAvatarTransform[] jointTransform;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public int[] jointParents;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public IntPtr[] jointNames;
}

public struct ovrAvatarTextureAssetData
{
    public ovrAvatarTextureFormat format;
    public uint sizeX;
    public uint sizeY;
    public uint mipCount;
    public UInt64 textureDataSize;
    public IntPtr textureData;
}

public enum ovrAvatarTextureFormat
{
    RGB24,
    DXT1,
    DXT5,
    Count
}

/// <summary>
/// Values skip 0x0020, so Pointing is 0x0040; they combine with OR, as the buttons do.
/// </summary>
[Flags]
public enum ovrAvatarTouch
{
    One = 0x0001,
    Two = 0x0002,
    Joystick = 0x0004,
    ThumbRest = 0x0008,
    Index = 0x0010,
    Pointing = 0x0040,
    ThumbUp = 0x0080
}

public struct ovrAvatarTransform
{
    public Vector3 position;
    public Quaternion orientation;
    public Vector3 scale;
}

/// <summary>
/// A render part's visibilityMask combines these bits; for example, FirstPerson | ThirdPerson gives
/// 0x0003.
/// </summary>
[Flags]
public enum ovrAvatarVisibilityFlags
{
    FirstPerson = 0x0001,
    ThirdPerson = 0x0002,
    SelfOccluding = 0x0004
}
