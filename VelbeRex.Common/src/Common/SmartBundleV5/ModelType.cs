/*
 * Serializable enum that tells 3D models from 2D ones; Model3D is the default 0.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public enum ModelType
    {
        Model3D,
        Model2D
    }
}
