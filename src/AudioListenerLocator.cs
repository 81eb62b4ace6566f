using UnityEngine;

public class AudioListenerLocator : MonoBehaviour 
{
	public GameIF game;
	public bool initialized;
	public Vector3 moveSpeed = new Vector3(5f,5f,5f);
	
	public void Start()
	{
		game = GameIF.GetGame();
	}
	
	public int GetLocalRabbitCount()
	{
		int count = 0;
		foreach(Player p in game.playerList){
			if(p != null && p.local && p.isInGame){
				count++;
			}
		}
		
		return count;
	}
	
	public Vector3 GetLocalRabbitCenter()
	{
		Vector2 v = new Vector2(0,0);
		int count = 0;
		// Compute average of local rabbits
		foreach(Player p in game.playerList){
			if(p != null && p.local && p.isInGame){
				count++;
				v += p.GetPos();
			}
		}
		
		if(count == 0){
			// Fallback spot when no local rabbit is in the game, so the listener still gets a
			// fixed position.
			return new Vector3(10f,10f,0);
		}
		
		v /= count;
		
		return new Vector3(v.x, v.y, 0);
	}
	
	private void Update()
	{
		if(game == null){
			return;
		}
	
		if(initialized == false){
			// The first frame snaps to the center so that easing does not start from wherever the
			// listener sat in the scene.
			transform.position = GetLocalRabbitCenter();
			initialized = true;
		}else{
			// To prevent shaky movements, just put the audiolistener
			// exactly in the center if there is 1 rabbit.
			int count = GetLocalRabbitCount();
			// If there is only one local rabbit, then we can avoid shaky movements
			// by directly putting the audio listener on the rabbit.
			if(count == 1){
				// directly position
				transform.position = GetLocalRabbitCenter();			
			}else if(count > 1){	
				// more than one, do a weighted movement as it is transparent to the player
				Vector3 mv = GetLocalRabbitCenter();
				// Each frame covers a fraction moveSpeed * deltaTime of the remaining gap. For
				// example, 5 * 0.02 s = 0.1, so 10% of the gap per frame.
				Vector3 dv = mv - this.transform.position;	
				dv.x *= moveSpeed.x * Time.deltaTime;
				dv.y *= moveSpeed.y * Time.deltaTime;
				dv.z *= moveSpeed.z * Time.deltaTime;
				transform.position += dv;		
			}
		}
	}
}
