/*
 * Defines setting values for anti-aliasing, anisotropic filtering, vertical sync, texture
 * filtering and sharpening as small int enums, each with a Default alias equal to one of its
 * members. Because aliases share numbers, a stored value maps back to a name ambiguously: 1 in
 * AntiAliasingTypes is both MSAA_x2 and MSAA.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    #region EnumModel

    [Serializable]
    [FlagsAttribute]
    public enum AntiAliasingTypes
    {
        CMAA = 0,
        MSAA_x2 = 1,
        MSAA_x4 = 2,
        MSAA_x8 = 3,
        MSAA_x16 = 4,

        /// <summary>
        /// Multisampling as a type, its level held apart (AntiAliasingSamplingLevel); stored as 1.
        /// </summary>
        MSAA = 1,

        Default = 0,
    }

    [FlagsAttribute]
    public enum AntiAliasing
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        ApplicationControlled = 2,

        Default = 0,
    }

    [Serializable]
    [FlagsAttribute]
    public enum AnisotropicFilterLevel
    {
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,

        Default = 2,
    }

    [FlagsAttribute]
    public enum AnisotropicFiltering
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        ApplicationControlled = 2,

        Default = 2,
    }

    [FlagsAttribute]
    public enum VerticalSync
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        ApplicationControlled = 2,

        Default = 2,
    }

    [Serializable]
    [FlagsAttribute]
    public enum TextureFilterMode
    {
        Performance = 0,
        Quality = 1,

        Default = 0,
    }

    [Serializable]
    [FlagsAttribute]
    public enum SharpeningFilterMode
    {
        Performance = 0,
        Quality = 1,

        Default = 1,
    }

    #endregion   
}
