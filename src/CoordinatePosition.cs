/*
 * Holds a fixed world-space point for the ElevaidPosition contract; each constructor only builds
 * the Vector3 that GetCoordinates returns, and the schema constructor casts X, Y and Z to float.
 */
using UnityEngine;

public class CoordinatePosition : ElevaidPosition
{

    private Vector3 coordinates;

    public CoordinatePosition(Vector3 coordinates)
    {
        this.coordinates = coordinates;
    }

    public CoordinatePosition(float x, float y, float z)
    {
        this.coordinates = new Vector3(x,y,z);
    }

    public CoordinatePosition(Schemas.CoordinatePositionType coordinatePositionType)
    {
        this.coordinates = new Vector3((float)coordinatePositionType.X, (float)coordinatePositionType.Y, (float)coordinatePositionType.Z);
    }

    override
    public Vector3 GetCoordinates()
    {
        return coordinates;
    }

}
