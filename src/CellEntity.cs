using System.Collections.Generic;
using UnityEngine;

// Represent an entity within a cell-world 
// CellEntity is the base class for any thing supporting position, size, and collisions
// It is the building block to construct 2d games.
// There are only two colliding system : Cell collisions and AABB
public class CellEntity : MonoBehaviour 
{
	public bool			initialized;
	public CellWorld	world;
	public Vector2 		pos;
	public Vector2		speed;
	public Vector2		size;
		
	public bool			solid;
	
	public bool			inWater;
	public bool			inAir;
	
	public bool			colliding = false;
	
	public float 		waterDepth;
	public CellWorld.Env	env;

	public bool			checkingCollisions = true; // if false : CellEntity won't do any collisions with anything.
	
	/// <summary>
	/// pos is the box center. hsize is the half extent used by posl, posr, posu and posd.
	/// </summary>
	public Vector2 hsize
	{
		get { return size * 0.5f; }
	}
	
	public float posx {
		get { return pos.x; }
		set { pos.x = value; }
	}
	
	public float posy {
		get { return pos.y; }
		set { pos.y = value; }
	}

	public float posr {
		get { return pos.x + size.x * 0.5f; }
	}
	public float posl {
		get { return pos.x - size.x * 0.5f; }
	}
	public float posu {
		get { return pos.y + size.y * 0.5f; }
	}
	public float posd {
		get { return pos.y - size.y * 0.5f; }
	}

	// Verify that we have valid components 
	public void CheckFields()
	{
		Dbg.NotNull(world, "CellEntity->world");
	}
	
	public void SetEnv(CellWorld.Env _env)
	{
		env = _env;
	}
	
	public void UpdatePos()
	{
		// Entities always render at z = 0.
		transform.position = new Vector3(pos.x, pos.y, 0);
	}
	
	// We absolutely need a CellWorld index to use the system
	public virtual void Initalize(CellWorld _world, Vector2 _pos)
	{
		pos		= _pos;
		world	= _world;
		UpdatePos();
		initialized = true;
		CheckFields();
	}
	
	/// <summary>
	/// Returns false while no CellWorld exists yet, so the caller can retry on a later frame.
	/// </summary>
	public virtual bool AutoInitialize()
	{
		if(initialized){
			return true; // true if i don't have to install, ie: true if i am already done
		}
		world = CellWorld.GetWorld();
		if(world){
			world.AddEntity(this);
			pos.x = transform.position.x;
			pos.y = transform.position.y;
			UpdatePos();
			initialized = true;
			CheckFields();
			return true;
		}
		return false;
	}

	public virtual void RemoveFromScene()
	{
		world.RemoveEntity(this);
		Destroy(gameObject);
	}
	
	// Box definition is : BoxPos and BoxSize
	// Box are Axis Aligned
	
	public static void DrawBox(Vector2 pos, Vector2 size, Color c)
	{
	}
	
	public virtual bool Collides(CellEntity b)
	{
		// Uses >= so touching edges count as a hit. For example, a at x=0 with size 2 (posr 1) and
		// b at x=2 with size 2 (posl 1) collide.
		bool cx = posr >= b.posl && posl <= b.posr;
		bool cy = posu >= b.posd && posd <= b.posu;
		
		return cx && cy;
	}
	
	public static bool BoxCollidesBox(Vector2 apos, Vector2 asize, Vector2 bpos, Vector2 bsize)
	{
		asize *= 0.5f;
		bsize *= 0.5f;
		
		bool cx = apos.x + asize.x >= bpos.x - bsize.x && apos.x - asize.x <= bpos.x + bsize.x;
		bool cy = apos.y + asize.y >= bpos.y - bsize.y && apos.y - asize.y <= bpos.y + bsize.y;
		return cx && cy;
	}
	
	// Collides with a whole world cell
	public virtual bool WorldCollides(int cx, int cy)
	{
		// Cell (cx, cy) spans [cx*size, cx*size+size] on each axis. With cellSize 1, cell 3 spans
		// 3 to 4.
		float size = world.cellSize;
		
		float posl = cx * size;
		float posr = cx * size + size;
		float posu = cy * size + size;
		float posd = cy * size;
		
		bool x = this.posr >= posl && this.posl <= posr;
		bool y = this.posu >= posd && this.posd <= posu;
		
		return x && y;
	}
	
	public virtual bool WorldCollidesWidth(int cx, int cy, float width)
	{
		float size	= world.cellSize;
		// Tests against a band of the given width, centered horizontally in the cell, at full cell
		// height.
		float posx = cx * size + 0.5f * size;
		float posl = posx - width * 0.5f;
		float posr = posx + width * 0.5f;
		float posu = cy * size + size;
		float posd = cy * size;
		
		bool x = this.posr >= posl && this.posl <= posr;
		bool y = this.posu >= posd && this.posd <= posu;
		
		return x && y;
	}

	
	// Collides with entity only if its center is part of cell x,y.
	// Usefull for goals since you want the object to be FULLY IN the goal cell.
	public virtual bool WorldCollidesCenter(int cx, int cy)
	{
		float size = world.cellSize;
		
		float posl = cx * size;
		float posr = cx * size + size;
		float posu = cy * size + size;
		float posd = cy * size;
		
		// Only the center point is tested, so the entity's size is ignored.
		bool x = this.posx >= posl && this.posx <= posr;
		bool y = this.posy >= posd && this.posy <= posu;
		
		return x && y;
	}
	
	// Return CollisionsDirection : if objec1 is moved in respect to the direction intersection,
	// which direction do we have to move it to make it not intersect?
	Vector2 BoxCollisionVector(Vector2 bpos, Vector2 bsize)
	{
		return BoxCollisionVectorBox(pos, size, bpos, bsize);
	}
	
	/// <summary>
	/// Returns the per-axis shift that separates a from b. It is positive when a lies right or
	/// above. Equal centers take the negative branch, and 0 means no overlap on that axis. Example:
	/// b at 0 with size 2 and a at 1.2 with size 1 gives x = 1 - 0.7 = 0.3.
	/// </summary>
	public static Vector2 BoxCollisionVectorBox(Vector2 apos, Vector2 asize, Vector2 bpos, Vector2 bsize)
	{
		asize *= 0.5f;
		bsize *= 0.5f;
		
		Vector2 col = new Vector2(0,0);
		
		if(apos.x > bpos.x){
			float colr = (bpos.x + bsize.x) - (apos.x - asize.x);
			if(colr > 0){
				col.x = colr;	
			}
		}else{
			float coll = (bpos.x - bsize.x) - (apos.x + asize.x);
			if(coll < 0){
				col.x = coll;
			}
		}
		
		if(apos.y > bpos.y){
			float colu = (bpos.y + bsize.y) - (apos.y - asize.y);
			if(colu > 0){
				col.y = colu;
			}
		}else{
			float cold = (bpos.y - bsize.y) - (apos.y + asize.y);
			if(cold < 0){
				col.y = cold;	
			}
		}
		
		return col;
	}
	
	public virtual Vector2 CollisionVector(CellEntity b)
	{
		return  BoxCollisionVector(b.pos, b.size);
	}

	public virtual Vector2 WorldCollisionVector(int cx, int cy)
	{
		float size = world.cellSize;
		return  BoxCollisionVector(new Vector2(cx * size + size * 0.5f, cy * size + size *0.5f), new Vector2(size, size));
	}
	
	public virtual void DoCollisions()
	{
		if(!checkingCollisions){
			return;
		}
		// Only entities near pos are tested. The set may include this entity itself, hence the
		// self check.
		HashSet<CellEntity> col = world.GetCloseEntities(pos);
		foreach(CellEntity cur in col){
			if(cur != this && Collides(cur)){
				OnCollision(cur);
			}
		}
	}
	
	/////////////////////////////////
	// Collisions events
	/////////////////////////////////
	
	public virtual void OnCollision(CellEntity collider)
	{
	}
	
	// Invoked when the wall collision system detects we are in a wall
	public virtual void OnWallCollision(float xdist)
	{
	}
	
	public virtual void OnGroundCollision(float ydist, CellWorld.Env env)
	{
	}
	
	public virtual void OnCeilingCollision(float ydist)
	{
	}
	
	// Envs are : Sky / Ground / Water
	// OnGroundHit/OnWateHit/WaterLeave : Collision detection
	// InGround/InWater : State information
	
	public virtual void OnGroundHit(CellWorld.Env env, Vector2 speed)
	{
		
	}
	
	public virtual void OnGroundLeave(CellWorld.Env env)
	{
	}
	
	public virtual void OnWaterHit()
	{
		
	}
	
	public virtual void InWater(float depth)
	{
		inWater = true;
		inAir = false;
		env = CellWorld.Env.Water;
		waterDepth = depth;
	}
	
	public virtual void InAir()
	{
		inWater = false;
		inAir = true;
		env = CellWorld.Env.Air;
		waterDepth = 0;
	}
	
	private void DrawBounds()
	{
	}
	
	public void Update() 
	{
		if(!initialized){ // object automatically registered to world if found
			AutoInitialize();
			return;
		}
		// Collisions run before the transform sync, so position changes made by handlers show the
		// same frame.
		DoCollisions();
		UpdatePos();
	}
}
