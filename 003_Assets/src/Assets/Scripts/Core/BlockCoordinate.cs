/*
 * Holds two fixed grid layouts built once in the static constructor: a 5×5 one and a 17×6 one with
 * smaller cells.
 */
using UnityEngine;

/// <summary>
/// play 블럭들 배치를 위한 좌표계
/// </summary>
public static class BlockCoordinate
{	
	public static Coordinate coordinate;
	public static Coordinate initCoordinate;
	
	static BlockCoordinate()
	{
		coordinate 	= new Coordinate();
		coordinate.width = 5;
		coordinate.height = 5;
		coordinate.sizeX = 1f;
		coordinate.sizeY= 0.866f;
		
		initCoordinate 	= new Coordinate();
		initCoordinate.width = 17;
		initCoordinate.height = 6;
		initCoordinate.sizeX = 0.96f;
		// 0.83136 equals 0.866 × 0.96, so both layouts keep the same height-to-width cell ratio.
		initCoordinate.sizeY = 0.83136f;
	}
	
}
