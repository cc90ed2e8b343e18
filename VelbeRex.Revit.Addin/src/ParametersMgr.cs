/*
 * Holds the string constants that say where a property's parameter kind and its instance/type flag
 * are stored in VelbeRex custom data. It routes parameter removal by that kind and turns a Revit
 * spec ForgeTypeId into the upper-case token used for shared parameters. RemoveParameter reads the
 * kind first from the property's custom data and then from its platform-specific CAO data, and
 * hands the kinds it recognizes to SharedParameterMgr. ParameterTypeToSharedString first looks the
 * spec up in a fixed table of legacy tokens; if that fails, it builds a token by splitting the
 * identifier's text at capital letters. Every member is static, and the only state is the public
 * string fields and the lookup table, which the shown code only reads, so calls need no set-up or
 * order.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using Windows = System.Windows;
using Winforms = System.Windows.Forms;
using System.Windows.Forms;
using System.IO;
using System.Windows.Interop;
using static VelbeRex.BACObjectCreation;
using System.Runtime.ExceptionServices;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Manage parameter creation and modification
    /// </summary>
    public class ParametersMgr
    {
        /// <summary>
        /// Name of the custom data (property custom data) containing VelbeRex Platform parameter type
        /// </summary>
        static public string sParamTypeCustomDataName = "Type";

        /// <summary>
        /// Name of the custom CAO data (property custom CAO data) containing VelbeRex Platform parameter type (for CoAuthoring File format)
        /// </summary>
        static public string sParamTypePlatformSpecificCAODataName = "CAD_MappingType";

        /// <summary>
        /// VelbeRex Platform parameter type shared value
        /// </summary>
        static public string sParamTypeSharedName = "Shared";

        /// <summary>
        /// VelbeRex Platform parameter type builtin value
        /// </summary>
        static public string sParamTypeBuiltInName = "BuiltIn";

        /// <summary>
        /// VelbeRex Platform parameter type family value
        /// </summary>
        static public string sParamTypeFamilyName = "Family";

        /// <summary>
        /// VelbeRex Platform parameter type system value
        /// </summary>
        static public string sParamTypeSystemName = "System";

        /// <summary>
        /// Name of the custom data (property custom data) containing parameter instance or type information
        /// </summary>
        static public string sParamIsInstanceCustomDataName = "IsInstance";

        /// <summary>
        /// Name of the platform specific custom CAOData (property custom CAO data) containing parameter instance or type information
        /// </summary>
        static public string sParamIsInstancePlatformSpecificCAODataName = "CAD_ParameterType";

        /// <summary>
        /// VelbeRex Platform parameter type for instance value
        /// </summary>
        static public string sParamIsInstanceName = "Instance";

        /// <summary>
        /// VelbeRex Platform parameter type for type value
        /// </summary>
        static public string sParamIsTypeName = "Type";

        /// <summary>
        /// Remove a parameter 
        /// </summary>
        /// <param name="inRvtApplication">Revit application</param>
        /// <param name="inVelbeRexProperty">VelbeRex family property</param>
        /// <param name="inRevitObject">Revit object that potentially is owner of the parameter</param>
        /// <param name="inRevitVariant">Revit variant that potentially is owner of the parameter</param>
        /// <returns>true, if the parameter has been removed</returns>
        static public bool RemoveParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, Property inVelbeRexProperty, BaseRevitObject inRevitObject, BaseRevitVariant inRevitVariant)
        {
            // The kind is looked up first in the regular custom data, under the key held by
            // sParamTypeCustomDataName ("Type"). This source wins whenever it yields a non-blank
            // value.
            string TypeValue = inVelbeRexProperty.CustomData.FindCustomData(sParamTypeCustomDataName);
            // Null, empty and whitespace-only results all count as missing. A property whose
            // custom data has a blank "Type" entry therefore still falls through to the CAO data.
            if (string.IsNullOrWhiteSpace(TypeValue))
            {
                // Fallback for the CoAuthoring format, where the kind is stored under
                // "CAD_MappingType" in the platform-specific CAO data. If this source is also
                // blank, the method returns false below.
                TypeValue = inVelbeRexProperty.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }

            // This guard wraps the comparisons, so a property with no kind from either source is
            // rejected without calling into SharedParameterMgr.
            if (!string.IsNullOrWhiteSpace(TypeValue))
            {
                // The comparisons use string ==, so they are ordinal and case-sensitive: "shared"
                // or "Shared " does not match and leads to a false result. The values are read
                // from the public sParamType* fields at call time, so reassigning those fields
                // changes which kinds are accepted.
                if (TypeValue == sParamTypeSharedName)
                {
                    // For a shared parameter, the four arguments are passed through unchanged and
                    // SharedParameterMgr.RemoveParameter's result is returned as this method's
                    // result.
                    return SharedParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, inRevitObject, inRevitVariant);
                }
                else if (TypeValue == sParamTypeBuiltInName)
                {
                    // The built-in kind goes through the same SharedParameterMgr.RemoveParameter
                    // call with the same arguments, so its outcome depends entirely on how that
                    // method treats the property.
                    return SharedParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, inRevitObject, inRevitVariant);
                }
                else if (TypeValue == sParamTypeFamilyName)
                {
                    // The family kind is handled the same way: the three recognized kinds differ
                    // only in which branch they enter, not in what is called or what is returned.
                    return SharedParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, inRevitObject, inRevitVariant);
                }
            }

            // This is reached for a blank kind, for "System" (sParamTypeSystemName is not among
            // the tested values) and for any other unrecognized string. In these cases nothing is
            // called and nothing is removed.
            return false;
        }

        /// <summary>
        /// Parameter type mapping
        /// We keep these names for backward compatibility
        /// </summary>
        static private List<KeyValuePair<ForgeTypeId, string>> mForgeType2SharedStringMapping = new List<KeyValuePair<ForgeTypeId, string>>()
        {
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Boolean.YesNo, "YESNO") },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Int.NumberOfPoles, "NOOFPOLES")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Int.Integer, "INTEGER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Reference.Material, "MATERIAL")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Reference.LoadClassification, "LOADCLASSIFICATION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Reference.Image, "IMAGE") },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Reference.FillPattern, "FILL_PATTERN") },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.String.Url, "URL")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.String.Text, "TEXT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.String.MultilineText, "MULTILINETEXT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.WireDiameter, "WIRE_SIZE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.WeightPerUnitLength, "WEIGHT_PER_UNIT_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Weight, "WEIGHT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Wattage, "ELECTRICAL_WATTAGE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.WarpingConstant, "WARPING_CONSTANT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Volume, "VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.UnitWeight, "UNIT_WEIGHT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Time, "TIMEINTERVAL")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ThermalResistance, "HVAC_THERMAL_RESISTANCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ThermalMass, "HVAC_THERMAL_MASS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ThermalGradientCoefficientForMoistureCapacity, "HVAC_THERMAL_GRADIENT_COEFFICIENT_FOR_MOISTURE_CAPACITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ThermalExpansionCoefficient, "THERMAL_EXPANSION_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ThermalConductivity, "HVAC_THERMAL_CONDUCTIVITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SurfaceAreaPerUnitLength, "SURFACE_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.StructuralVelocity, "VELOCITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.StructuralFrequency, "STRUCTURAL_FREQUENCY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Stress, "STRESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.StationingInterval, "STATIONING_INTERVAL")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Stationing, "STATIONING")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Speed, "SPEED")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SpecificHeatOfVaporization, "HVAC_SPECIFIC_HEAT_OF_VAPORIZATION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SpecificHeat, "HVAC_SPECIFIC_HEAT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Slope, "SLOPE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SectionProperty, "SECTION_PROPERTY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SectionModulus, "SECTION_MODULUS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SectionDimension, "SECTION_DIMENSION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.SectionArea, "SECTION_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.RotationalPointSpringCoefficient, "ROTATIONAL_POINT_SPRING_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.RotationalLineSpringCoefficient, "ROTATIONAL_LINEAR_SPRING_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.RotationAngle, "ROTATION_ANGLE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Rotation, "ROTATION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementVolume, "REINFORCEMENT_VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementSpacing, "REINFORCEMENT_SPACING")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementLength, "REINFORCEMENT_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementCover, "REINFORCEMENT_COVER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementAreaPerUnitLength, "REINFORCEMENT_AREA_PER_UNIT_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ReinforcementArea, "REINFORCEMENT_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Pulsation, "PULSATION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PowerPerLength, "ELECTRICAL_POWER_PER_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PowerPerFlow, "HVAC_POWER_PER_FLOW")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PointSpringCoefficient, "POINT_SPRING_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingVolume, "PIPING_VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingViscosity, "PIPING_VISCOSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingVelocity, "PIPING_VELOCITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingTemperatureDifference, "PIPING_TEMPERATURE_DIFFERENCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingTemperature, "PIPING_TEMPERATURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingSlope, "PIPING_SLOPE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingRoughness, "PIPING_ROUGHNESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingPressure, "PIPING_PRESSURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingMassPerTime, "PIPING_MASS_PER_TIME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingMass, "PIPE_MASS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingFriction, "PIPING_FRICTION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipingDensity, "PIPING_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipeSize, "PIPE_SIZE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipeMassPerUnitLength, "PIPE_MASS_PER_UNIT_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipeInsulationThickness, "PIPE_INSULATION_THICKNESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.PipeDimension, "PIPE_DIMENSION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Permeability, "HVAC_PERMEABILITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Period, "PERIOD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Number, "NUMBER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.MomentOfInertia, "MOMENT_OF_INERTIA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Moment, "MOMENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.MassPerUnitLength, "MASS_PER_UNIT_LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.MassPerUnitArea, "MASS_PER_UNIT_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.MassDensity, "MASS_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Mass, "MASS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.LuminousIntensity, "ELECTRICAL_LUMINOUS_INTENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.LuminousFlux, "ELECTRICAL_LUMINOUS_FLUX")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Luminance, "ELECTRICAL_LUMINANCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.LinearMoment, "LINEAR_MOMENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.LinearForce, "LINEAR_FORCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.LineSpringCoefficient, "LINEAR_SPRING_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Length, "LENGTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.IsothermalMoistureCapacity, "HVAC_ISOTHERMAL_MOISTURE_CAPACITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Illuminance, "ELECTRICAL_ILLUMINANCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacViscosity, "HVAC_VISCOSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacVelocity, "HVAC_VELOCITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacTemperatureDifference, "HVAC_TEMPERATURE_DIFFERENCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacTemperature, "HVAC_TEMPERATURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacSlope, "HVAC_SLOPE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacRoughness, "HVAC_ROUGHNESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacPressure, "HVAC_PRESSURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacPowerDensity, "HVAC_POWER_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacPower, "HVAC_POWER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacMassPerTime, "HVAC_MASS_PER_TIME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacFriction, "HVAC_FRICTION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacEnergy, "HVAC_ENERGY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HvacDensity, "HVAC_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatingLoadDividedByVolume, "HVAC_HEATING_LOAD_DIVIDED_BY_VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatingLoadDividedByArea, "HVAC_HEATING_LOAD_DIVIDED_BY_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatingLoad, "HVAC_HEATING_LOAD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatTransferCoefficient, "HVAC_COEFFICIENT_OF_HEAT_TRANSFER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatGain, "HVAC_HEAT_GAIN")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.HeatCapacityPerArea, "HVAC_HEAT_CAPACITY_PER_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Force, "FORCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.FlowPerPower, "HVAC_FLOW_PER_POWER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Flow, "PIPING_FLOW")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Factor, "HVAC_FACTOR")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Energy, "ENERGY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalTemperatureDifference, "ELECTRICAL_TEMPERATURE_DIFFERENCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalTemperature, "ELECTRICAL_TEMPERATURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalResistivity, "ELECTRICAL_RESISTIVITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalPowerDensity, "ELECTRICAL_POWER_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalPower, "ELECTRICAL_POWER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalPotential, "ELECTRICAL_POTENTIAL")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ElectricalFrequency, "ELECTRICAL_FREQUENCY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Efficacy, "ELECTRICAL_EFFICACY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.DuctSize, "HVAC_DUCT_SIZE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.DuctLiningThickness, "HVAC_DUCT_LINING_THICKNESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.DuctInsulationThickness, "HVAC_DUCT_INSULATION_THICKNESS")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Distance, "DISTANCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Displacement, "DISPLACEMENT/DEFLECTION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Diffusivity, "HVAC_DIFFUSIVITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.DemandFactor, "ELECTRICAL_DEMAND_FACTOR")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Current, "ELECTRICAL_CURRENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Currency, "CURRENCY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CrossSection, "HVAC_CROSS_SECTION")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CrackWidth, "CRACK_WIDTH")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CostRatePower, "ELECTRICAL_COST_RATE_POWER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CostRateEnergy, "ELECTRICAL_COST_RATE_ENERGY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CostPerArea, "COST_PER_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CoolingLoadDividedByVolume, "HVAC_COOLING_LOAD_DIVIDED_BY_VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CoolingLoadDividedByArea, "HVAC_COOLING_LOAD_DIVIDED_BY_AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CoolingLoad, "HVAC_COOLING_LOAD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ConduitSize, "CONDUIT_SIZE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ColorTemperature, "COLOR_TEMPERATURE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.CableTraySize, "CABLETRAY_SIZE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.BarDiameter, "BAR_DIAMETER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AreaSpringCoefficient, "AREA_SPRING_COEFFICIENT")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AreaForce, "AREA_FORCE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AreaDividedByHeatingLoad, "HVAC_AREA_DIVIDED_BY_HEATING_LOAD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AreaDividedByCoolingLoad, "HVAC_AREA_DIVIDED_BY_COOLING_LOAD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Area, "AREA")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ApparentPowerDensity, "ELECTRICAL_APPARENT_POWER_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.ApparentPower, "ELECTRICAL_APPARENT_POWER")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AngularSpeed, "HVAC_ANGULAR_SPEED")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Angle, "ANGLE")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AirFlowDividedByVolume, "HVAC_AIRFLOW_DIVIDED_BY_VOLUME")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AirFlowDividedByCoolingLoad, "HVAC_AIRFLOW_DIVIDED_BY_COOLING_LOAD")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AirFlowDensity, "HVAC_AIRFLOW_DENSITY")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.AirFlow, "HVAC_AIR_FLOW")  },
            { new KeyValuePair<ForgeTypeId, string>(SpecTypeId.Acceleration, "ACCELERATION")  },
        };

        /// <summary>
        /// Convert parameter type to a shared string
        /// </summary>
        /// <param name="inRvtParameterType">parameter type</param>
        /// <returns></returns>
        static public string ParameterTypeToSharedString(ForgeTypeId inRvtParameterType)
        {
            // Does a linear search over mForgeType2SharedStringMapping, a list of pairs that map
            // Revit spec identifiers to the upper-case tokens kept for backward compatibility.
            // Find returns the first pair whose key equals the argument under ForgeTypeId's ==
            // operator. Many tokens cannot be rebuilt from the identifier text: SpecTypeId.Flow
            // maps to "PIPING_FLOW", SpecTypeId.Time to "TIMEINTERVAL" and SpecTypeId.Displacement
            // to "DISPLACEMENT/DEFLECTION". For that reason the table has to be consulted before
            // any token is derived.
            KeyValuePair<ForgeTypeId, string> rvtParameterString = mForgeType2SharedStringMapping.Find(x => x.Key == inRvtParameterType);
            // List.Find returns default(KeyValuePair) when nothing matches, and that pair's Value
            // is null. Every table entry has a non-null string literal as its token, so a null
            // Value means the spec is not in the table.
            if (rvtParameterString.Value == null)
            {
                // Builds the derived token one character at a time. It stays empty, and is
                // returned empty, if the identifier text is empty.
                string outRvtSharedType = "";

                // The original-case text is kept so the loop can tell where words begin, since
                // that information is lost once the text is upper-cased.
                string inRvtType = inRvtParameterType.ToString();
                // The upper-case copy supplies the output characters. The loop indexes this copy
                // and the original-case text with the same i, so the two strings are expected to
                // have the same length.
                string inRvtTypeUpper = inRvtParameterType.ToString().ToUpper();
                // Walks every character of the identifier text. For example, "PipeSize" yields 'P'
                // at index 0 with no separator, then "IPE", then '_' before 'S' at index 4, then
                // "IZE", producing "PIPE_SIZE".
                for (int i = 0; i < inRvtType.Length; i++)
                {
                    // Only ASCII capitals A–Z after the first position start a new word; lowercase
                    // letters, digits, punctuation and non-ASCII capitals never add a separator.
                    // Each capital gets its own separator, so a run such as "HVACFlow" becomes
                    // "H_V_A_C_FLOW" rather than "HVAC_FLOW". The i > 0 test keeps a leading
                    // capital from producing a leading underscore.
                    if (inRvtType[i] >= 'A' && inRvtType[i] <= 'Z' && i > 0)
                    {
                        // The separator is appended just before the capital it precedes, so "aB"
                        // becomes "A_B" and "ab" stays "AB".
                        outRvtSharedType += "_";
                    }
                    // Characters are copied from the upper-case copy, so the token is fully
                    // upper-case whatever the identifier's original casing. Existing punctuation
                    // such as '.' or '_' is passed through unchanged and never triggers an extra
                    // separator.
                    outRvtSharedType += inRvtTypeUpper[i];
                }

                // The derived token is not added to the table, so the same identifier is derived
                // again on every call that misses the table.
                return outRvtSharedType;
            }
            else
            {
                // On a table hit, the stored legacy token is returned exactly as written, even
                // where it differs from what the derivation would give. For example,
                // SpecTypeId.SurfaceAreaPerUnitLength gives "SURFACE_AREA", and
                // SpecTypeId.StructuralVelocity gives "VELOCITY".
                return rvtParameterString.Value;
            }
        }

    }
}
