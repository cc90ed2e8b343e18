// Stand-in for Autodesk.Revit.DB in Autodesk's RevitAPI.dll: the Revit database API (elements, parameters, documents, transactions, filters, exports).
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class SpecTypeId
    {
        /// <summary>
        /// Each identifier here lacks the version suffix that Revit's own spec identifiers carry,
        /// so a TypeId string from this stub need not equal the one Revit reports for the same
        /// spec.
        /// </summary>
        public static ForgeTypeId Acceleration { get; } = new ForgeTypeId("autodesk.spec.aec:acceleration");
        public static ForgeTypeId AirFlow { get; } = new ForgeTypeId("autodesk.spec.aec:airFlow");
        public static ForgeTypeId AirFlowDensity { get; } = new ForgeTypeId("autodesk.spec.aec:airFlowDensity");
        public static ForgeTypeId AirFlowDividedByCoolingLoad { get; } = new ForgeTypeId("autodesk.spec.aec:airFlowDividedByCoolingLoad");
        public static ForgeTypeId AirFlowDividedByVolume { get; } = new ForgeTypeId("autodesk.spec.aec:airFlowDividedByVolume");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle");
        public static ForgeTypeId AngularSpeed { get; } = new ForgeTypeId("autodesk.spec.aec:angularSpeed");
        public static ForgeTypeId ApparentPower { get; } = new ForgeTypeId("autodesk.spec.aec:apparentPower");
        public static ForgeTypeId ApparentPowerDensity { get; } = new ForgeTypeId("autodesk.spec.aec:apparentPowerDensity");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area");
        public static ForgeTypeId AreaDividedByCoolingLoad { get; } = new ForgeTypeId("autodesk.spec.aec:areaDividedByCoolingLoad");
        public static ForgeTypeId AreaDividedByHeatingLoad { get; } = new ForgeTypeId("autodesk.spec.aec:areaDividedByHeatingLoad");
        public static ForgeTypeId AreaForce { get; } = new ForgeTypeId("autodesk.spec.aec:areaForce");
        public static ForgeTypeId AreaSpringCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:areaSpringCoefficient");
        public static ForgeTypeId BarDiameter { get; } = new ForgeTypeId("autodesk.spec.aec:barDiameter");
        public static ForgeTypeId CableTraySize { get; } = new ForgeTypeId("autodesk.spec.aec:cableTraySize");
        public static ForgeTypeId ColorTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:colorTemperature");
        public static ForgeTypeId ConduitSize { get; } = new ForgeTypeId("autodesk.spec.aec:conduitSize");
        public static ForgeTypeId CoolingLoad { get; } = new ForgeTypeId("autodesk.spec.aec:coolingLoad");
        public static ForgeTypeId CoolingLoadDividedByArea { get; } = new ForgeTypeId("autodesk.spec.aec:coolingLoadDividedByArea");
        public static ForgeTypeId CoolingLoadDividedByVolume { get; } = new ForgeTypeId("autodesk.spec.aec:coolingLoadDividedByVolume");
        public static ForgeTypeId CostPerArea { get; } = new ForgeTypeId("autodesk.spec.aec:costPerArea");
        public static ForgeTypeId CostRateEnergy { get; } = new ForgeTypeId("autodesk.spec.aec:costRateEnergy");
        public static ForgeTypeId CostRatePower { get; } = new ForgeTypeId("autodesk.spec.aec:costRatePower");
        public static ForgeTypeId CrackWidth { get; } = new ForgeTypeId("autodesk.spec.aec:crackWidth");
        public static ForgeTypeId CrossSection { get; } = new ForgeTypeId("autodesk.spec.aec:crossSection");
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.spec.aec:currency");
        public static ForgeTypeId Current { get; } = new ForgeTypeId("autodesk.spec.aec:current");
        public static ForgeTypeId DemandFactor { get; } = new ForgeTypeId("autodesk.spec.aec:demandFactor");
        public static ForgeTypeId Diffusivity { get; } = new ForgeTypeId("autodesk.spec.aec:diffusivity");
        public static ForgeTypeId Displacement { get; } = new ForgeTypeId("autodesk.spec.aec:displacement");
        public static ForgeTypeId Distance { get; } = new ForgeTypeId("autodesk.spec.aec:distance");
        public static ForgeTypeId DuctInsulationThickness { get; } = new ForgeTypeId("autodesk.spec.aec:ductInsulationThickness");
        public static ForgeTypeId DuctLiningThickness { get; } = new ForgeTypeId("autodesk.spec.aec:ductLiningThickness");
        public static ForgeTypeId DuctSize { get; } = new ForgeTypeId("autodesk.spec.aec:ductSize");
        public static ForgeTypeId Efficacy { get; } = new ForgeTypeId("autodesk.spec.aec:efficacy");
        public static ForgeTypeId ElectricalFrequency { get; } = new ForgeTypeId("autodesk.spec.aec:electricalFrequency");
        public static ForgeTypeId ElectricalPotential { get; } = new ForgeTypeId("autodesk.spec.aec:electricalPotential");
        public static ForgeTypeId ElectricalPower { get; } = new ForgeTypeId("autodesk.spec.aec:electricalPower");
        public static ForgeTypeId ElectricalPowerDensity { get; } = new ForgeTypeId("autodesk.spec.aec:electricalPowerDensity");
        public static ForgeTypeId ElectricalResistivity { get; } = new ForgeTypeId("autodesk.spec.aec:electricalResistivity");
        public static ForgeTypeId ElectricalTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:electricalTemperature");
        public static ForgeTypeId ElectricalTemperatureDifference { get; } = new ForgeTypeId("autodesk.spec.aec:electricalTemperatureDifference");
        public static ForgeTypeId Energy { get; } = new ForgeTypeId("autodesk.spec.aec:energy");
        public static ForgeTypeId Factor { get; } = new ForgeTypeId("autodesk.spec.aec:factor");
        public static ForgeTypeId Flow { get; } = new ForgeTypeId("autodesk.spec.aec:flow");
        public static ForgeTypeId FlowPerPower { get; } = new ForgeTypeId("autodesk.spec.aec:flowPerPower");
        public static ForgeTypeId Force { get; } = new ForgeTypeId("autodesk.spec.aec:force");
        public static ForgeTypeId HeatCapacityPerArea { get; } = new ForgeTypeId("autodesk.spec.aec:heatCapacityPerArea");
        public static ForgeTypeId HeatGain { get; } = new ForgeTypeId("autodesk.spec.aec:heatGain");
        public static ForgeTypeId HeatTransferCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:heatTransferCoefficient");
        public static ForgeTypeId HeatingLoad { get; } = new ForgeTypeId("autodesk.spec.aec:heatingLoad");
        public static ForgeTypeId HeatingLoadDividedByArea { get; } = new ForgeTypeId("autodesk.spec.aec:heatingLoadDividedByArea");
        public static ForgeTypeId HeatingLoadDividedByVolume { get; } = new ForgeTypeId("autodesk.spec.aec:heatingLoadDividedByVolume");
        public static ForgeTypeId HvacDensity { get; } = new ForgeTypeId("autodesk.spec.aec:hvacDensity");
        public static ForgeTypeId HvacEnergy { get; } = new ForgeTypeId("autodesk.spec.aec:hvacEnergy");
        public static ForgeTypeId HvacFriction { get; } = new ForgeTypeId("autodesk.spec.aec:hvacFriction");
        public static ForgeTypeId HvacMassPerTime { get; } = new ForgeTypeId("autodesk.spec.aec:hvacMassPerTime");
        public static ForgeTypeId HvacPower { get; } = new ForgeTypeId("autodesk.spec.aec:hvacPower");
        public static ForgeTypeId HvacPowerDensity { get; } = new ForgeTypeId("autodesk.spec.aec:hvacPowerDensity");
        public static ForgeTypeId HvacPressure { get; } = new ForgeTypeId("autodesk.spec.aec:hvacPressure");
        public static ForgeTypeId HvacRoughness { get; } = new ForgeTypeId("autodesk.spec.aec:hvacRoughness");
        public static ForgeTypeId HvacSlope { get; } = new ForgeTypeId("autodesk.spec.aec:hvacSlope");
        public static ForgeTypeId HvacTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:hvacTemperature");
        public static ForgeTypeId HvacTemperatureDifference { get; } = new ForgeTypeId("autodesk.spec.aec:hvacTemperatureDifference");
        public static ForgeTypeId HvacVelocity { get; } = new ForgeTypeId("autodesk.spec.aec:hvacVelocity");
        public static ForgeTypeId HvacViscosity { get; } = new ForgeTypeId("autodesk.spec.aec:hvacViscosity");
        public static ForgeTypeId Illuminance { get; } = new ForgeTypeId("autodesk.spec.aec:illuminance");
        public static ForgeTypeId IsothermalMoistureCapacity { get; } = new ForgeTypeId("autodesk.spec.aec:isothermalMoistureCapacity");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length");
        public static ForgeTypeId LineSpringCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:lineSpringCoefficient");
        public static ForgeTypeId LinearForce { get; } = new ForgeTypeId("autodesk.spec.aec:linearForce");
        public static ForgeTypeId LinearMoment { get; } = new ForgeTypeId("autodesk.spec.aec:linearMoment");
        public static ForgeTypeId Luminance { get; } = new ForgeTypeId("autodesk.spec.aec:luminance");
        public static ForgeTypeId LuminousFlux { get; } = new ForgeTypeId("autodesk.spec.aec:luminousFlux");
        public static ForgeTypeId LuminousIntensity { get; } = new ForgeTypeId("autodesk.spec.aec:luminousIntensity");
        public static ForgeTypeId Mass { get; } = new ForgeTypeId("autodesk.spec.aec:mass");
        public static ForgeTypeId MassDensity { get; } = new ForgeTypeId("autodesk.spec.aec:massDensity");
        public static ForgeTypeId MassPerUnitArea { get; } = new ForgeTypeId("autodesk.spec.aec:massPerUnitArea");
        public static ForgeTypeId MassPerUnitLength { get; } = new ForgeTypeId("autodesk.spec.aec:massPerUnitLength");
        public static ForgeTypeId Moment { get; } = new ForgeTypeId("autodesk.spec.aec:moment");
        public static ForgeTypeId MomentOfInertia { get; } = new ForgeTypeId("autodesk.spec.aec:momentOfInertia");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number");
        public static ForgeTypeId Period { get; } = new ForgeTypeId("autodesk.spec.aec:period");
        public static ForgeTypeId Permeability { get; } = new ForgeTypeId("autodesk.spec.aec:permeability");
        public static ForgeTypeId PipeDimension { get; } = new ForgeTypeId("autodesk.spec.aec:pipeDimension");
        public static ForgeTypeId PipeInsulationThickness { get; } = new ForgeTypeId("autodesk.spec.aec:pipeInsulationThickness");
        public static ForgeTypeId PipeMassPerUnitLength { get; } = new ForgeTypeId("autodesk.spec.aec:pipeMassPerUnitLength");
        public static ForgeTypeId PipeSize { get; } = new ForgeTypeId("autodesk.spec.aec:pipeSize");
        public static ForgeTypeId PipingDensity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingDensity");
        public static ForgeTypeId PipingFriction { get; } = new ForgeTypeId("autodesk.spec.aec:pipingFriction");
        public static ForgeTypeId PipingMass { get; } = new ForgeTypeId("autodesk.spec.aec:pipingMass");
        public static ForgeTypeId PipingMassPerTime { get; } = new ForgeTypeId("autodesk.spec.aec:pipingMassPerTime");
        public static ForgeTypeId PipingPressure { get; } = new ForgeTypeId("autodesk.spec.aec:pipingPressure");
        public static ForgeTypeId PipingRoughness { get; } = new ForgeTypeId("autodesk.spec.aec:pipingRoughness");
        public static ForgeTypeId PipingSlope { get; } = new ForgeTypeId("autodesk.spec.aec:pipingSlope");
        public static ForgeTypeId PipingTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:pipingTemperature");
        public static ForgeTypeId PipingTemperatureDifference { get; } = new ForgeTypeId("autodesk.spec.aec:pipingTemperatureDifference");
        public static ForgeTypeId PipingVelocity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingVelocity");
        public static ForgeTypeId PipingViscosity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingViscosity");
        public static ForgeTypeId PipingVolume { get; } = new ForgeTypeId("autodesk.spec.aec:pipingVolume");
        public static ForgeTypeId PointSpringCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:pointSpringCoefficient");
        public static ForgeTypeId PowerPerFlow { get; } = new ForgeTypeId("autodesk.spec.aec:powerPerFlow");
        public static ForgeTypeId PowerPerLength { get; } = new ForgeTypeId("autodesk.spec.aec:powerPerLength");
        public static ForgeTypeId Pulsation { get; } = new ForgeTypeId("autodesk.spec.aec:pulsation");
        public static ForgeTypeId ReinforcementArea { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementArea");
        public static ForgeTypeId ReinforcementAreaPerUnitLength { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementAreaPerUnitLength");
        public static ForgeTypeId ReinforcementCover { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementCover");
        public static ForgeTypeId ReinforcementLength { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementLength");
        public static ForgeTypeId ReinforcementSpacing { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementSpacing");
        public static ForgeTypeId ReinforcementVolume { get; } = new ForgeTypeId("autodesk.spec.aec:reinforcementVolume");
        public static ForgeTypeId Rotation { get; } = new ForgeTypeId("autodesk.spec.aec:rotation");
        public static ForgeTypeId RotationAngle { get; } = new ForgeTypeId("autodesk.spec.aec:rotationAngle");
        public static ForgeTypeId RotationalLineSpringCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:rotationalLineSpringCoefficient");
        public static ForgeTypeId RotationalPointSpringCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:rotationalPointSpringCoefficient");
        public static ForgeTypeId SectionArea { get; } = new ForgeTypeId("autodesk.spec.aec:sectionArea");
        public static ForgeTypeId SectionDimension { get; } = new ForgeTypeId("autodesk.spec.aec:sectionDimension");
        public static ForgeTypeId SectionModulus { get; } = new ForgeTypeId("autodesk.spec.aec:sectionModulus");
        public static ForgeTypeId SectionProperty { get; } = new ForgeTypeId("autodesk.spec.aec:sectionProperty");
        public static ForgeTypeId Slope { get; } = new ForgeTypeId("autodesk.spec.aec:slope");
        public static ForgeTypeId SpecificHeat { get; } = new ForgeTypeId("autodesk.spec.aec:specificHeat");
        public static ForgeTypeId SpecificHeatOfVaporization { get; } = new ForgeTypeId("autodesk.spec.aec:specificHeatOfVaporization");
        public static ForgeTypeId Speed { get; } = new ForgeTypeId("autodesk.spec.aec:speed");
        public static ForgeTypeId Stationing { get; } = new ForgeTypeId("autodesk.spec.aec:stationing");
        public static ForgeTypeId StationingInterval { get; } = new ForgeTypeId("autodesk.spec.aec:stationingInterval");
        public static ForgeTypeId Stress { get; } = new ForgeTypeId("autodesk.spec.aec:stress");
        public static ForgeTypeId StructuralFrequency { get; } = new ForgeTypeId("autodesk.spec.aec:structuralFrequency");
        public static ForgeTypeId StructuralVelocity { get; } = new ForgeTypeId("autodesk.spec.aec:structuralVelocity");
        public static ForgeTypeId SurfaceAreaPerUnitLength { get; } = new ForgeTypeId("autodesk.spec.aec:surfaceAreaPerUnitLength");
        public static ForgeTypeId ThermalConductivity { get; } = new ForgeTypeId("autodesk.spec.aec:thermalConductivity");
        public static ForgeTypeId ThermalExpansionCoefficient { get; } = new ForgeTypeId("autodesk.spec.aec:thermalExpansionCoefficient");
        public static ForgeTypeId ThermalGradientCoefficientForMoistureCapacity { get; } = new ForgeTypeId("autodesk.spec.aec:thermalGradientCoefficientForMoistureCapacity");
        public static ForgeTypeId ThermalMass { get; } = new ForgeTypeId("autodesk.spec.aec:thermalMass");
        public static ForgeTypeId ThermalResistance { get; } = new ForgeTypeId("autodesk.spec.aec:thermalResistance");
        public static ForgeTypeId Time { get; } = new ForgeTypeId("autodesk.spec.aec:time");
        public static ForgeTypeId UnitWeight { get; } = new ForgeTypeId("autodesk.spec.aec:unitWeight");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume");
        public static ForgeTypeId WarpingConstant { get; } = new ForgeTypeId("autodesk.spec.aec:warpingConstant");
        public static ForgeTypeId Wattage { get; } = new ForgeTypeId("autodesk.spec.aec:wattage");
        public static ForgeTypeId Weight { get; } = new ForgeTypeId("autodesk.spec.aec:weight");
        public static ForgeTypeId WeightPerUnitLength { get; } = new ForgeTypeId("autodesk.spec.aec:weightPerUnitLength");
        public static ForgeTypeId WireDiameter { get; } = new ForgeTypeId("autodesk.spec.aec:wireDiameter");

        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:boolean.yesNo");
        }

        public static class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:int.integer");
            public static ForgeTypeId NumberOfPoles { get; } = new ForgeTypeId("autodesk.spec:int.numberOfPoles");
        }

        public static class Reference
        {
            public static ForgeTypeId FillPattern { get; } = new ForgeTypeId("autodesk.spec:reference.fillPattern");
            public static ForgeTypeId Image { get; } = new ForgeTypeId("autodesk.spec:reference.image");
            public static ForgeTypeId LoadClassification { get; } = new ForgeTypeId("autodesk.spec:reference.loadClassification");
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec:reference.material");
        }

        public static class String
        {
            public static ForgeTypeId MultilineText { get; } = new ForgeTypeId("autodesk.spec:string.multilineText");
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:string.text");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec:string.url");
        }
    }

    /// <summary>
    /// Only Data is declared here, unlike Revit's GroupTypeId, which has one property per built-in
    /// parameter group, such as Constraints, Text and IdentityData.
    /// </summary>
    public static class GroupTypeId
    {
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data");
    }
}
