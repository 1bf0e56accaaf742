/*
 * Numeric codes for kinds of sensor; ListObject compares its integer type against the fuel level
 * and fuel rate codes to choose a litre unit.
 */
namespace GraphicPlugin
{
    internal enum DETECTOR_TYPE
    {
        DETECTOR_TYPE_DIGITAL = 0,
        DETECTOR_TYPE_UNIVERSAL = 1,
        DETECTOR_TYPE_FUEL_LEVEL = 2,
        DETECTOR_TYPE_FUEL_RATE = 3,
        DETECTOR_TYPE_DISTANCE = 4,
        DETECTOR_TYPE_MOTOHOUR = 5,
        DETECTOR_TYPE_MECHANISM = 6,
        DETECTOR_TYPE_SPEED = 7,
        DETECTOR_TYPE_AGGREGATE = 8,
        DETECTOR_TYPE_MAX = 9,
    }
}
