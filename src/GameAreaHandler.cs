using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the board cell matrix, the player cursor in cell and world space, and the texture mirror of
/// the matrix that is sent to the shader.
/// </summary>
public class GameAreaHandler
{
	private const float SCALED_WIDTH_SCREEN_CAMERA_SPACE = 9.6f;
	private const float SCALED_HEIGHT_SCREEN_CAMERA_SPACE = 15.4f;
	
	private int widthInt;
	private int heightInt;
	private float widthReal;
	private float heightReal;
	private float accuracy;
	
	private float widthScale;	// scale real screen size according to the Unity internal screen space: this index is biased by screen size ratio
	private float heightScale;	// scale real screen size according to the Unity internal screen space: this index is biased by screen size ratio
	
	private Vec2int iCursor;
	private Vector2 fCursor;
	private MoveDirection lastMoveDirection;
	
	private Vec2int holdCursor;
	
	private GameObject textureHolder;	// reference to the holder for render texture: we need this to access material, shader and texture holder
	private CellContent[,] dataMatrix;
	
	private Color[] dataMatrixColors;
	private Texture2D dataTexture;
	
	private Queue<Vec2int> fillQueue;
	
	/// <summary>
	/// w and h are board size in world units; acc is world units per cell, so w=9.6 with acc=0.1
	/// gives 96 columns. Scale factors map screen size onto the fixed camera-space size.
	/// </summary>
	public GameAreaHandler(float w, float h, float acc, float screenWidth, float screenHeight)
	{	
		accuracy = acc;
		
		widthReal = w;
		widthScale = SCALED_WIDTH_SCREEN_CAMERA_SPACE / screenWidth;
		widthInt = Mathf.RoundToInt(widthReal / accuracy);
		
		heightReal = h;
		heightScale = SCALED_HEIGHT_SCREEN_CAMERA_SPACE / screenHeight;
		heightInt = Mathf.RoundToInt(heightReal / accuracy);
		
		dataMatrix = new CellContent[widthInt, heightInt];
		
		dataMatrixColors = new Color[widthInt * heightInt];
		dataTexture = new Texture2D(widthInt, heightInt, TextureFormat.RGBA32, false);
		
		initReferences();
		// Queue capacity is only a starting size; the queue grows if a fill needs more.
		fillQueue = new Queue<Vec2int>(heightInt * 2);
	}
	
	public void initReferences()
	{
		// The holder is looked up by level name, so a missing object leaves textureHolder null and
		// every later texture or coordinate call throws.
		textureHolder = GameObject.Find("GameArea_" + SelraVanFSM.appFSM.currentLevel);
		Debug.Log("Search for texture object: " + (textureHolder != null));
	}
	
	// executed once, when the game scene is loaded 
	public void resetToStartLevel()
	{
		Debug.Log("Set background texture to: " + SelraVanFSM.appFSM.currentLevelBackground);
		textureHolder.renderer.material.SetTexture("_BackgroundTex", SelraVanFSM.appFSM.currentLevelBackground);
	
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				// Every cell is cleared first so a reused matrix from a previous level carries no
				// stale links.
				dataMatrix[x, y].ClearContent();
				// add borders to the board
				if (x == 0 || x == (widthInt-1) || y == 0 || y == (heightInt-1))
				{
					dataMatrix[x, y].type = PointType.Border;
					// The rim links set here are provisional; validateBorders recomputes toCW and
					// fromCW for the whole border loop.
					dataMatrix[x, y].toCW = MoveDirection.Right;
					dataMatrix[x, y].fromCW = MoveDirection.Left;
				}
			}
		}
		
		// Must run before placing the cursor, since border links decide how the cursor can move.
		validateBorders();
		
		DEBUG_ONLY_heavyBorderCheck();
		
		// set cursor to start on the left side border and in the middle 
		iCursor = new Vec2int(0, heightInt / 2);
		// World position must be derived after the matrix is reset, but it also needs
		// textureHolder's transform, so initReferences must have found the holder.
		Vector3 startingCursor = convertMatrixCellCoordsToScreenCoords(iCursor.x, iCursor.y);
		fCursor = new Vector2(startingCursor.x, startingCursor.y);
		
		lastMoveDirection = MoveDirection.Undefined;
		
		// Hold position starts at the spawn cell so a death before any holdPosition call returns
		// the cursor here.
		holdCursor = new Vec2int(iCursor.x, iCursor.y);
	

	}
	
	// executed at level start and on life lost 
	public void resetToAfterDeath()
	{
		// set back to empty the area out from borders
		for (int y = 0; y < heightInt; y++)	
		{
			for (int x = 0; x < widthInt; x++)
			{
				// Only the unfinished line is wiped; claimed InnerArea and border cells stay.
				if (dataMatrix[x, y].type == PointType.OpenLine)
				{
					dataMatrix[x, y].ClearContent();
				}
			}
		}
		
		// set cursor back to last known position on borders, then move to stored screen position
		resumePosition();
		Vector3 cursorScreenPos = convertMatrixCellCoordsToScreenCoords(iCursor.x, iCursor.y);
		fCursor = new Vector2(cursorScreenPos.x, cursorScreenPos.y);
		
		// set last move direction to  undefined
		lastMoveDirection = MoveDirection.Undefined;
		
		// revalidate borders to create data map to for new direction sign
		validateBorders();		
		DEBUG_ONLY_heavyBorderCheck();

	}
	
	// executed when you win the level
	public void levelClear()
	{
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				// Every cell, including borders, becomes InnerArea; no border links remain, so
				// movement calls are not meaningful afterwards.
				dataMatrix[x, y].type = PointType.InnerArea;
			}
		}
	}
	
	// copy data from GameState matrix to textured and send it to GPU
	// this function is slow, so call it only at screen frame rate
	public void copyDataToTexture()
	{
		// Flat index runs row by row (x fastest), matching the layout SetPixels expects and
		// patchTextureColorArrayData's x + y * width.
		int colorPixel = 0;
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				dataMatrixColors[colorPixel] = getShaderColorForPointType(dataMatrix[x, y].type);
				colorPixel++;		
			}
		}
		
		// send data to texture
		dataTexture.SetPixels(0, 0, widthInt, heightInt, dataMatrixColors);
		// Apply uploads to the GPU; false skips mipmap generation, which the texture was created
		// without.
		dataTexture.Apply(false);
		
		// and texture to GPU
		textureHolder.renderer.material.SetTexture("_GameDataTex", dataTexture);	
	}
	
	// send the already patched color data to texture and GPU, without copying the data matrix again
	public void copyDataToTextureFake()
	{
		// send data to texture
		dataTexture.SetPixels(0, 0, widthInt, heightInt, dataMatrixColors);
		dataTexture.Apply(false);
		
		// and texture to GPU
		textureHolder.renderer.material.SetTexture("_GameDataTex", dataTexture);	
	}
	
	// methods to access GameState content data from other parts of the code
	public PointType getContentAt(float xf, float yf)
	{
		Vec2int xi = convertScreenCoordsToMatrixCellCoords(xf, yf);
		// Points off the board report InnerArea, so callers treat outside as solid claimed area.
		if (xi.x < 0 || xi.x >= widthInt || xi.y < 0 || xi.y >= heightInt)
		{
			return PointType.InnerArea;
		}
		return dataMatrix[xi.x, xi.y].type;
	}
	
	public bool checkCollisionWithOpenLineInRect(float xf, float yf, float halfWidth, float halfHeight)
	{
		// Rectangle corners are converted to cells independently, so a rectangle narrower than one
		// cell can give zero width and the loops below check nothing.
		Vec2int low = convertScreenCoordsToMatrixCellCoords(xf - halfWidth, yf - halfHeight);
		Vec2int high = convertScreenCoordsToMatrixCellCoords(xf + halfWidth, yf + halfHeight);
		int deltaW = high.x - low.x;
		int deltaH = high.y - low.y;
		
		// The high corner cell is excluded: a span from column 3 to 6 tests columns 3, 4 and 5.
		for (int w = 0; w < deltaW; w++)
		{
			for (int h = 0; h < deltaH; h++)
			{
				int x = low.x + w;
				int y = low.y + h;
				// Cells outside the board are skipped rather than clamped.
				if (x >= 0 && x < widthInt && y >= 0 && y < heightInt)
				{
					if (dataMatrix[x, y].type == PointType.OpenLine)
						return true;
				}
			}
		}
		
		return false;

	}
	
	// cursor position for the 3d shader: -z is near to the camera, +z is far
	public Vector3 getCursorScreenPosition(float z)
	{
		return new Vector3(fCursor.x, fCursor.y, z);
	}
	
	public MoveDirection getLastMoveDirection()
	{
		return lastMoveDirection;
	}
	
	/// <summary>
	/// True when the last move went against the current cell's link in the chosen direction, i.e.
	/// the cursor would walk back onto where it came from.
	/// </summary>
	public bool shouldReverseDirection(bool moveClockwise)
	{
		if (moveClockwise)
		{
			return getOpposite(lastMoveDirection) == dataMatrix[iCursor.x, iCursor.y].fromCW;
		}
		return getOpposite(lastMoveDirection) == dataMatrix[iCursor.x, iCursor.y].toCW;
	}
		
	// vector helper
	private Vector3 convertMatrixCellCoordsToScreenCoords(int x, int y)
	{	
		// Half a cell shifts from the cell corner to its center; with acc=0.1 that is 0.05 world
		// units before scaling.
		float delta = 0.5f * accuracy;	// may be rectified to center the position
		// Cell index is recentered around the board middle: with width 96, cell 48 maps to
		// 0.05*widthScale right of the holder.
		float xResult =  ((x - (widthInt / 2f)) * accuracy + delta) * widthScale;
		float yResult = ((y - (heightInt / 2f)) * accuracy + delta) * heightScale;
		float xOffset = xResult + textureHolder.transform.position.x;
		float yOffset = yResult + textureHolder.transform.position.y;
		return new Vector3(xOffset, yOffset, 0);
	}
	
	private Vec2int convertScreenCoordsToMatrixCellCoords(float xd, float yd)
	{
		float xOffset = xd - textureHolder.transform.position.x;
		float yOffset = yd - textureHolder.transform.position.y;
		float delta = accuracy * 0.5f; 
		// Inverse of the conversion above; RoundToInt snaps to the nearest cell and may return
		// indices outside the board, which callers must check.
		int xResult = Mathf.RoundToInt(((xOffset / widthScale) - delta) / accuracy + (widthInt / 2f));
		int yResult = Mathf.RoundToInt(((yOffset / heightScale) - delta) / accuracy + (heightInt / 2f));
		return new Vec2int(xResult, yResult);
	}
	
	private void patchTextureColorArrayData(int x, int y, PointType content)
	{
		// Same row-major layout as copyDataToTexture.
		int flatIndex = x + y * widthInt;
		dataMatrixColors[flatIndex] = getShaderColorForPointType(content);
	}
	
	// retrieve integer result of the line, to know if it hits another line or a border (draw shortly before or after border) 
	private DrawResult drawLine(int x, int y, MoveDirection direction, int len)
	{
		int lastX;
		int lastY;
		return drawLine(x, y, direction, len, out lastX, out lastY);
	}
	
	/// <summary>
	/// lastX and lastY end on the last cell examined, which is the stop cell when a border or line
	/// is hit, not the last Empty one.
	/// </summary>
	private DrawResult drawLine(int x, int y, MoveDirection direction, int len, out int lastX, out int lastY)
	{	
		lastX = x;
		lastY = y;
		// A zero-length request leaves the start cell untouched and reports Ok.
		if (len == 0)	// return if drawing length is void
			return DrawResult.Ok;	
		
		int dx = 0;
		int dy = 0;
		MoveDirection oppositeDir = getOpposite(direction);
		switch (direction)	// set index movements
		{
		case MoveDirection.Left:
			dx = -1;
			break;
			
		case MoveDirection.Right:
			dx = 1;
			break;
			
		case MoveDirection.Down:
			dy = -1;
			break;
			
		case MoveDirection.Up:
			dy = 1;
			break;
			
		default:
			Debug.Log("ERROR in GameAreaHandler, drawLine(), direction value");
			return DrawResult.Ok;
		}
		
		// draw first cell with right link orientation		
		dataMatrix[x, y].type = PointType.OpenLine;
		dataMatrix[x, y].toCW = direction;
		patchTextureColorArrayData(x, y, PointType.OpenLine);
		for (int step = 1; step < len; step++)
		{
			// move to desired cell and update last index values to return when drawing is done
			lastX += dx;
			lastY += dy;
			
			// check the next cell and decide what to do (continue drawing, stop for a closed path, stop because touching an existing line)
			switch (dataMatrix[lastX, lastY].type)
			{
			case PointType.Empty:
				dataMatrix[lastX, lastY].type = PointType.OpenLine;
				dataMatrix[lastX, lastY].fromCW = oppositeDir;
				// The final cell of a run gets no outgoing link, since the next call starts from
				// it and sets toCW itself.
				if (step < (len - 1))
					dataMatrix[lastX, lastY].toCW = direction;
				break;
				
			case PointType.Border:
				// The hit border cell becomes part of the line so the backward trace can start on
				// it.
				dataMatrix[lastX, lastY].type = PointType.OpenLine;
				dataMatrix[lastX, lastY].fromCW = oppositeDir;
				return DrawResult.ClosedArea;
				
			case PointType.OpenLine:
				dataMatrix[lastX, lastY].type = PointType.OpenLine;
				dataMatrix[lastX, lastY].fromCW = oppositeDir;
				return DrawResult.TouchedLine;
				
			default:
				Debug.Log("ERROR in GameAreaHandler, drawLine(), cell content at [" + lastX + "," + lastY + "] = " + dataMatrix[lastX, lastY]);
				return DrawResult.Ok;
			}
			
			// if we are continuing, update texture
			patchTextureColorArrayData(lastX, lastY, PointType.OpenLine);
			
			// if we moved without stopping, let us check deferred parallel coordinates
			switch (dataMatrix[lastX + dx, lastY + dy].type)
			{
			case PointType.Border:
				return DrawResult.ClosedArea;
				
			case PointType.OpenLine:
				return DrawResult.TouchedLine;
				
			}
			
			// With dx/dy swapped this is a perpendicular neighbour; for Right (dx=1) it reads (x,
			// y+1).
			switch (dataMatrix[lastX + dy, lastY + dx].type)
			{
			case PointType.Border:
				return DrawResult.ClosedArea;
				
			case PointType.OpenLine:
				return DrawResult.TouchedLine;
				
			}
			
			// The other perpendicular neighbour; for Right it reads (x, y-1).
			switch (dataMatrix[lastX - dy, lastY - dx].type)
			{
			case PointType.Border:
				return DrawResult.ClosedArea;
				
			case PointType.OpenLine:
				return DrawResult.TouchedLine;
			}
			
		}
		
		// end of drawing, all done
		return DrawResult.Ok;
	}
	
	// when the player touches the side of the screen on the borders, the area reset should stop moving the cursor (we stop there) and
	// render the cursor in a moving rectangular shape, using a simplified direction sign matrix.
	// This method validates directions to be assigned when the area reset occurs. When you reset back, the direction will be recalculated, so it does not matter
	// if there is a mess in the validation stage.
	private void validateBorders()
	{
		bool hasOutOfBoundEmptyPoint;
		bool hasOutOfBoundCornerEmptyPoint;
		
		// first validation step searches for points that do not have any desired data
		Vec2int unlinkedCellPoint = new Vec2int(-1, -1);
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				switch (dataMatrix[x, y].type)
				{
				case PointType.OpenLine:
				case PointType.Border:
					// Edge neighbours count as touching empty space; cells touching only
					// diagonally become corner cells, and cells touching none are absorbed into
					// the claimed area.
					hasOutOfBoundEmptyPoint = isEmpty(x, y - 1) || isEmpty(x - 1, y) || isEmpty(x + 1, y) || isEmpty(x, y + 1);
					hasOutOfBoundCornerEmptyPoint = isEmpty(x - 1, y - 1) || isEmpty(x + 1, y - 1) || isEmpty(x - 1, y + 1) || isEmpty(x + 1, y + 1);
					if (hasOutOfBoundEmptyPoint)
					{
						dataMatrix[x, y].type = PointType.BorderUnlinked;
						// Keeps the last such cell found, used as the start of the walk.
						unlinkedCellPoint = new Vec2int(x, y);
					}
					else if (hasOutOfBoundCornerEmptyPoint)
					{
						dataMatrix[x, y].type = PointType.BorderUnlinkedCorner;
					}
					else
					{
						dataMatrix[x, y].type = PointType.InnerArea;
						patchTextureColorArrayData(x, y, PointType.InnerArea);
					}
					break;
					
				case PointType.Empty:	// whatever, this point is not interesting
				case PointType.InnerArea:	// usually we cannot come here, but, whatever, this point is not interesting
					break;	
				default:
					Debug.Log("ERROR in GameAreaHandler, validateBorders(), unexpected cell value found. Cell = " + dataMatrix[x, y]);
					break;
				}
				
			}
		}
		
		// second step: start from the unlinked point and link everything in a single direction
		if (unlinkedCellPoint.x < 0)
		{
			Debug.Log("ERROR in GameAreaHandler, validateBorders(), unable to find a valid border point");
			return;
		}
											
		int searchDirectionIndex = 0;
		Vec2int unlinkedAdjacentCell = getCcwAdjacentPoint(unlinkedCellPoint, searchDirectionIndex);
		
		// Rotates around the start cell until an empty neighbour is found; if none is found within
		// 8 steps the loop does not stop on its own.
		while (!isEmpty(unlinkedAdjacentCell.x, unlinkedAdjacentCell.y))	// scroll all corner elements, starting from a valid pont 
		{
			searchDirectionIndex++;
			unlinkedAdjacentCell = getCcwAdjacentPoint(unlinkedCellPoint, searchDirectionIndex);
		}
		// Odd indices are diagonals; the walk moves only along edges, so the index is moved to the
		// next even one.
		if (searchDirectionIndex % 2 == 1)
		{
			// we are on a corner of a diagonal line: we must avoid this
			searchDirectionIndex = (searchDirectionIndex + 1) % 8; 
		}
		
		// The start cell is marked OpenLine temporarily so the walk recognises it as the end of
		// the loop.
		dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].type = PointType.OpenLine;
		bool linkIsCornered = false;
		bool canProceed = false;
		while (true)	// ok let us link this object to wherever it is pointing at
		{	
			canProceed = false;
			Vec2int unlinkedAdjacentCellNext = getCcwAdjacentPoint(unlinkedCellPoint, searchDirectionIndex);
			// Tries the four edge directions, turning two index steps at a time, skipping the way
			// the cell was entered.
			for (int cycles = 0; cycles < 4; cycles++)	// scroll the adjacent cells list to find a valid border cell
			{
				if (dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].fromCW != getDirectionFromNumber(searchDirectionIndex))
				{
					// three options: unlinked point, unlinked corner or open line
					if (isContaining(unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y, PointType.BorderUnlinked))
					{
						linkIsCornered = false;
						canProceed = true;
						break;
					}
					else if (isContaining(unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y, PointType.BorderUnlinkedCorner) && !linkIsCornered)
					{
						linkIsCornered = true;
						canProceed = true;
						break;
					}
					else if (isContaining(unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y, PointType.OpenLine))
					{
						linkIsCornered = false;
						canProceed = true;
						break;
					}
				}
					
				// Plus 2 is a quarter turn; after four tries every edge neighbour has been
				// checked.
				searchDirectionIndex = (searchDirectionIndex + 2) % 8;
				unlinkedAdjacentCellNext = getCcwAdjacentPoint(unlinkedCellPoint, searchDirectionIndex);
			}
			
			if (!canProceed)
			{
				Debug.Log("ERROR in GameAreaHandler, validateBorders(), unable to find the next valid border point");
				return;
			}
			
			// process the current point and move next
			switch (searchDirectionIndex)
			{
			// Index 0 is y-1, which the cursor code treats as Down, so the label and the stored
			// directions use opposite naming for y.
			case 0:	// move up
				dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].toCW = MoveDirection.Down;
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].fromCW = MoveDirection.Up;
				break;
					
			case 2:	// move right
				dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].toCW = MoveDirection.Right;
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].fromCW = MoveDirection.Left;
				break;
				
			case 4:	// move down
				dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].toCW = MoveDirection.Up;
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].fromCW = MoveDirection.Down;
				break;
				
			case 6:	// move left
				dataMatrix[unlinkedCellPoint.x, unlinkedCellPoint.y].toCW = MoveDirection.Left;
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].fromCW = MoveDirection.Right;
				break;
			
			default:
				Debug.Log("ERROR in GameAreaHandler, validateBorders(), unexpected search direction index");
				return;
			}
			
			// Reaching the temporary OpenLine start closes the loop, and it is restored to Border.
			if (dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].type == PointType.OpenLine)
			{
				// last border point reached, loop done
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].type = PointType.Border;
				break;
			}
			else if (dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].type == PointType.BorderUnlinked ||
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].type == PointType.BorderUnlinkedCorner)
			{
				// set next point
				dataMatrix[unlinkedAdjacentCellNext.x, unlinkedAdjacentCellNext.y].type = PointType.Border;
				unlinkedCellPoint.x = unlinkedAdjacentCellNext.x;
				unlinkedCellPoint.y = unlinkedAdjacentCellNext.y;
			}
			else
			{
				Debug.Log("ERROR in GameAreaHandler, validateBorders(), impossible behaviour");
				return;
			}
		}

		Debug.Log("Border validated and clockwise linked.");
	}
	
	/// <summary>
	/// Eight neighbours in a fixed rotation starting at (x, y-1); even steps are edges, odd steps
	/// diagonals. Any step is reduced modulo 8.
	/// </summary>
	private Vec2int getCcwAdjacentPoint(Vec2int point, int step)
	{
		switch (step % 8)
		{
		case 0:
			return new Vec2int(point.x, point.y - 1);
			
		case 1:
			return new Vec2int(point.x + 1, point.y - 1);		

		case 2:
			return new Vec2int(point.x + 1, point.y);
			
		case 3:
			return new Vec2int(point.x + 1, point.y + 1);
			
		case 4:
			return new Vec2int(point.x, point.y + 1);
			
		case 5:
			return new Vec2int(point.x - 1, point.y + 1);

		case 6:
			return new Vec2int(point.x - 1, point.y);
			
		case 7:
			return new Vec2int(point.x - 1, point.y - 1);		
		
		}
		
		Debug.Log("ERROR in getCcwAdjacentPoint, impossible value found");
		return new Vec2int(-1, -1);
	}
	
	private MoveDirection getOpposite(MoveDirection direction)
	{
		switch (direction)
		{
		case MoveDirection.Right:
			return MoveDirection.Left;
			
		case MoveDirection.Left:
			return MoveDirection.Right;
			
		case MoveDirection.Down:
			return MoveDirection.Up;
			
		case MoveDirection.Up:
			return MoveDirection.Down;
			
		}
		
		return MoveDirection.Undefined;
	}
	
	/// <summary>
	/// Index 0, which is y-1, maps to Down and 4 to Up, matching moveAlongBorders where Down
	/// decrements y.
	/// </summary>
	private MoveDirection getDirectionFromNumber(int step)
	{
		switch (step)
		{
			case 6:
			return MoveDirection.Left;
			
			case 2:
			return MoveDirection.Right;
			
			case 4:
			return MoveDirection.Up;

			case 0:
			return MoveDirection.Down;
		}
		
		return MoveDirection.Undefined;
	}
	
	/// <summary>
	/// Out-of-board cells count as not empty, so neighbour checks at the rim need no separate
	/// bounds test.
	/// </summary>
	private bool isEmpty(int x, int y)
	{
		if (x < 0 || x >= widthInt || y < 0 || y >= heightInt)	// bound check
			return false;
		
		return dataMatrix[x, y].type == PointType.Empty;
	}
	
	private bool isContaining(int x, int y, PointType value)
	{
		if (x < 0 || x >= widthInt || y < 0 || y >= heightInt)	// bound check
			return false;
		
		return dataMatrix[x, y].type == value;
	}
	
	// HELPER METHOD: color for Shader to debug data
	private Color getShaderColorForPointType(PointType pt)
	{
		switch (pt)
		{
		case PointType.OpenLine:
		case PointType.Border:
			return Color.red;
				
		case PointType.Empty:
			return Color.black;
			
		case PointType.InnerArea:
			return Color.green;
			
		}
		
		// Filler and unlinked types are never expected in the texture; cyan makes them show up.
		return Color.cyan;
	}
	
	// at level reset, the area between borders is part of the playable area, so it should be void.
	// when the reset action is completed, a check is performed to calculate the correct free area.
	// There is no need to find out all the free cells, we just need to check one. A queue implementation
	// protects the method against recursive calls, and should be quite faster than the linked list (ArrayList) approach
	private void floodFill(int x, int y, PointType fillType)
	{	
		// Seeds on a non-empty cell do nothing, so the calls in moveDrawingLines may name cells
		// that are line or border.
		if (!isEmpty(x, y))	// linked cells are not interesting for filling this void area
		{
			return;
		}			
		
		// set starting point
		dataMatrix[x, y].type = fillType;
		Vec2int initElement = new Vec2int(x, y);
		// The queue is shared between calls, so it is cleared before each fill.
		fillQueue.Clear();
		fillQueue.Enqueue(initElement);
		
		while (fillQueue.Count > 0)
		{	
			Vec2int element = fillQueue.Dequeue();
			
			// check for adjacent cells and enqueue again, if appropriate
			if (dataMatrix[element.x + 1, element.y].type == PointType.Empty)
			{
				// Cells are marked when enqueued, not when dequeued, so no cell enters the queue
				// twice.
				dataMatrix[element.x + 1, element.y].type = fillType;
				Vec2int newElement = new Vec2int(element.x + 1, element.y);
				fillQueue.Enqueue(newElement);
			}
			
			if (dataMatrix[element.x - 1, element.y].type == PointType.Empty)
			{
				dataMatrix[element.x - 1, element.y].type = fillType;
				Vec2int newElement = new Vec2int(element.x - 1, element.y);
				fillQueue.Enqueue(newElement);
			}
			
			if (dataMatrix[element.x, element.y + 1].type == PointType.Empty)
			{
				dataMatrix[element.x, element.y + 1].type = fillType;
				Vec2int newElement = new Vec2int(element.x, element.y + 1);
				fillQueue.Enqueue(newElement);
			}
			
			if (dataMatrix[element.x, element.y - 1].type == PointType.Empty)
			{
				dataMatrix[element.x, element.y - 1].type = fillType;
				Vec2int newElement = new Vec2int(element.x, element.y - 1);
				fillQueue.Enqueue(newElement);
				
			}
		}
	}
	
	// forced data change: counted as Empty AND Filled, this will not call validate functions!
	private void replaceDataContent(PointType targetValue, PointType newValue)
	{
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				if (dataMatrix[x, y].type == targetValue)
				{
					dataMatrix[x, y].type = newValue;
				}
				
			}
		}
		
	}
	
	// calls replace on data matrix but also on the texture (just for memory, then this texture is sent to shader anyway) 
	private void replaceDataContentAndTextureColors(PointType targetValue, PointType newValue)
	{
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				if (dataMatrix[x, y].type == targetValue)
				{
					dataMatrix[x, y].type = newValue;
					patchTextureColorArrayData(x, y, newValue);
				}
			}		
		}	
	}
	
	/// <summary>
	/// Ties go to first; cells of any other type are ignored.
	/// </summary>
	private PointType getSmallerArea(PointType first, PointType second)
	{
		int firstAreaSum = 0;
		int secondAreaSum = 0;
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				if (dataMatrix[x, y].type == first)
				{
					firstAreaSum++;
				}
				else if (dataMatrix[x, y].type == second)
				{
					secondAreaSum++;
				}
			}		
		}	
		
		if (firstAreaSum > secondAreaSum)
			return second;
		
		return first;
	}

	public void holdPosition()
	{
		Debug.Log("Cursor position holded at [" + iCursor.x + "," + iCursor.y + "]");
		holdCursor = new Vec2int(iCursor.x, iCursor.y);
	}
	
	public void resumePosition()
	{	
		// on cursor resume, set it to be unlinked, so we can move it in all directions without data corruption
		iCursor = new Vec2int(holdCursor.x, holdCursor.y);
		// Marks the held cell unlinked so the next validateBorders relinks it.
		dataMatrix[iCursor.x, iCursor.y].type = PointType.BorderUnlinked;
	}

	/// <summary>
	/// Left and right are relative to the last move; for Right, left is y+1. No last move means no
	/// turn.
	/// </summary>
	public bool canTurnLeft()
	{
		switch (lastMoveDirection)
		{
		case MoveDirection.Right:
			return isEmpty(iCursor.x, iCursor.y + 1);
			
		case MoveDirection.Left:
			return isEmpty(iCursor.x, iCursor.y - 1);
			
		case MoveDirection.Up:
			return isEmpty(iCursor.x - 1, iCursor.y);
			
		case MoveDirection.Down:
			return isEmpty(iCursor.x + 1, iCursor.y);
		}
		
		return false;
	}

	public bool canTurnRight()
	{
		switch (lastMoveDirection)
		{
		case MoveDirection.Right:
			return isEmpty(iCursor.x, iCursor.y - 1);
			
		case MoveDirection.Left:
			return isEmpty(iCursor.x, iCursor.y + 1);
			
		case MoveDirection.Up:
			return isEmpty(iCursor.x + 1, iCursor.y);
			
		case MoveDirection.Down:
			return isEmpty(iCursor.x - 1, iCursor.y);
		}
		
		return false;
	}
	
	// this moves the cursor on the internal data matrix between border points, with clockwise order
	public float moveAlongBorders(bool moveClockwise, float length)
	{	
		// Moves whole cells only; the unused fraction is returned so the caller can carry it into
		// the next frame. With acc=0.1, length 0.35 moves 3 cells and returns about 0.05.
		int unitLength = Mathf.FloorToInt(length / accuracy);
		for (int i = 0; i < unitLength; i++)
		{
			if (moveClockwise)
			{
				// Clockwise walks via fromCW and counter-clockwise via toCW, following the links
				// validateBorders wrote.
				lastMoveDirection = dataMatrix[iCursor.x, iCursor.y].fromCW;
			}
			else
			{
				lastMoveDirection = dataMatrix[iCursor.x, iCursor.y].toCW;
			}
			
			switch (lastMoveDirection)
			{
			case MoveDirection.Left:
				iCursor.x--;
				break;
				
			case MoveDirection.Right:
				iCursor.x++;
				break;
				
			case MoveDirection.Down:
				iCursor.y--;
				break;
				
			case MoveDirection.Up:
				iCursor.y++;
				break;
				
			default:
				Debug.Log("ERROR in GameAreaHandler, moveAlongBorders(), cell content at [" + iCursor.x + "," + iCursor.y + "] = " + dataMatrix[iCursor.x, iCursor.y]);
				// On a missing link the cursor stops early and fCursor is not updated; the
				// returned remainder covers only the steps not taken.
				return length - (i * accuracy);
			}
		}
		
		Vector3 newScreenPos = convertMatrixCellCoordsToScreenCoords(iCursor.x, iCursor.y);
		fCursor.x = newScreenPos.x;
		fCursor.y = newScreenPos.y;
		
		return length - (unitLength * accuracy);
	}

	// this is for Free Draw Area gameplay mode, where the drawing can start from everywhere on the screen
	public float moveDrawingLines(MoveDirection direction, float length, out DrawResult result)
	{
		int unitLength = Mathf.FloorToInt(length / accuracy);
		
		// Drawing function: if we hit border, stop drawing and set result to ClosedArea (flood fill algo victory). If we hit open line, stop
		// and set result to TouchedLine (we are crossing our last path) 
		int oldX = iCursor.x;
		int oldY = iCursor.y;
		// The cursor cell is written directly by drawLine, so it ends on the stop cell of the
		// line.
		result = drawLine(oldX, oldY , direction, unitLength, out iCursor.x, out iCursor.y);
		
		// Re-Calculate partial movements
		int moveUnits = Mathf.Abs(iCursor.x - oldX) + Mathf.Abs(iCursor.y - oldY);
		
		if (result == DrawResult.ClosedArea)	// wall hit, flood fill invoking
		{
			Vec2int last = new Vec2int(iCursor.x, iCursor.y);
			
			// trace the path backwards from last cell to init and call flood fill
			while (dataMatrix[last.x, last.y].fromCW != MoveDirection.Undefined && dataMatrix[last.x, last.y].type == PointType.OpenLine)
			{
				// check for changing orientation
				bool isCornered = dataMatrix[last.x, last.y].fromCW == getOpposite(dataMatrix[last.x, last.y].toCW);
				switch (dataMatrix[last.x, last.y].fromCW)
				{
				case MoveDirection.Right:
					if (isCornered)
					{
						floodFill(last.x, last.y + 1, PointType.FillerRight);
						floodFill(last.x, last.y - 1, PointType.FillerLeft);	
					}
					last.x++;
					break;
					
				case MoveDirection.Left:
					if (isCornered)
					{
						floodFill(last.x, last.y - 1, PointType.FillerRight);
						floodFill(last.x, last.y + 1, PointType.FillerLeft);	
					}
					last.x--;
					break;
					
				case MoveDirection.Up:
					if (isCornered)
					{
						floodFill(last.x - 1, last.y, PointType.FillerRight);
						floodFill(last.x + 1, last.y, PointType.FillerLeft);	
					}	
					last.y++;
					break;
					
				case MoveDirection.Down:
					if (isCornered)
					{
						floodFill(last.x + 1, last.y, PointType.FillerRight);
						floodFill(last.x - 1, last.y, PointType.FillerLeft);
					}
					last.y--;
					break;

				default:
					break;
				}
			}

			// decide which of the two filled areas is the smaller one: it becomes inner area, the other one is empty again
			if (getSmallerArea(PointType.FillerLeft, PointType.FillerRight) == PointType.FillerLeft)
			{
				replaceDataContentAndTextureColors(PointType.FillerLeft, PointType.InnerArea);
				replaceDataContent(PointType.FillerRight, PointType.Empty);
			}
			else
			{
				replaceDataContent(PointType.FillerLeft, PointType.Empty);
				replaceDataContentAndTextureColors(PointType.FillerRight, PointType.InnerArea);
			}
			
			// finally, update outborders link data matrix and validate borders
			validateBorders();
			DEBUG_ONLY_heavyBorderCheck();	
			
			// Progress is only recalculated when an area closes.
			SelraVanFSM.appFSM.levelProgress = calculateLevelProgress();
		}
		
		// set cursor and last move direction, all done
		Vector3 newScreenPos = convertMatrixCellCoordsToScreenCoords(iCursor.x, iCursor.y);
		fCursor.x = newScreenPos.x;
		fCursor.y = newScreenPos.y;
		// Set even when no area closed, so turn checks use the drawing direction.
		lastMoveDirection = direction;
		
		return length - (moveUnits * accuracy);
	}

	public int calculateLevelProgress()
	{
		int nAreaEmpty = 0;
		int nAreaFull = 0;
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				if (dataMatrix[x, y].type == PointType.Empty)
					nAreaEmpty++;
				else if (dataMatrix[x, y].type == PointType.InnerArea)
					nAreaFull++;
			}
		}
		
		int allCells = nAreaEmpty + nAreaFull;
		// Integer percent rounded down; cells of other types, such as borders, are not counted. 45
		// full of 200 gives 22.
		return ((allCells) == 0) ? 0 : (nAreaFull * 100) / allCells;
	}

	/// <summary>
	/// Logs every Border cell missing a link and every cell of any type other than Border, Empty or
	/// InnerArea; it changes nothing.
	/// </summary>
	private void DEBUG_ONLY_heavyBorderCheck()
	{
		for (int y = 0; y < heightInt; y++)
		{
			for (int x = 0; x < widthInt; x++)
			{
				switch (dataMatrix[x, y].type)
				{
				case PointType.Border:
					if (dataMatrix[x, y].toCW == MoveDirection.Undefined)
					{
						Debug.Log("BORDER LINK ERROR ====> at ["+ x + ","+y+"] = " + dataMatrix[x, y]);
					}
					if (dataMatrix[x, y].fromCW == MoveDirection.Undefined)
					{
						Debug.Log("BORDER LINK ERROR ====> at ["+ x + ","+y+"] = " + dataMatrix[x, y]);
					}
					break;
					
				case PointType.Empty:
				case PointType.InnerArea:	
					 // nothing, cases are here to do not hit report
					break;
					
				default:
					Debug.Log("BORDER LINK ERROR ====> at ["+ x + ","+y+"] = " + dataMatrix[x, y]);
					break;
				}
			}
		}
		
		Debug.Log("[DEBUG] Full check done!");
	}

}
