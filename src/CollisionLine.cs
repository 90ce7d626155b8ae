/*
 * Draws two textured lines between two transforms and scrolls each texture at its own speed. Start
 * gives each LineRenderer its own additive material, setup stores the endpoints, and every update
 * call moves both lines onto the endpoints and shifts their texture offsets. onHeroDie hides the
 * object when either endpoint is that hero.
 */
using UnityEngine;

public class CollisionLine : MonoBehaviour {

	public LineRenderer line;
	
	public LineRenderer line2;

	private Transform from,to;

	float x;
    float x2;
    // Use this for initialization
    void Start () {
        gameObject.transform.position=new Vector3(0,0,-1);
        Material m = new Material(Shader.Find("Mobile/Particles/Additive"));
        m.mainTexture = Common.GetTexture("EffectsFX/Textures/line_01");
        ((Renderer)line).material = m;
        
        Material m2 = new Material(Shader.Find("Mobile/Particles/Additive"));
        m2.mainTexture = Common.GetTexture("EffectsFX/Textures/line_02");
        ((Renderer)line2).material = m2;

        x = 0;
        x2 = 0;
    }
    
    public void setup(Transform from,Transform to){
        this.from = from;
        this.to = to;
    }
    /// <summary>
    /// Lower-case update is not a Unity message, so the owner must call it, and only after setup,
    /// because from and to are read directly.
    /// </summary>
    public void update () {
        Vector2 fPos = from.position;
        Vector2 tPos = to.position;

        line.SetPosition(0,fPos);
        line.SetPosition(1,tPos);

        line2.SetPosition(0,fPos);
        line2.SetPosition(1,tPos);

        float distance = Vector2.Distance(fPos, tPos);

        // Offsets step by fixed time per call and wrap into [0,1): with fixedDeltaTime 0.02, x
        // gains 0.03 and x2 gains 0.01 each call.
        x+=Time.fixedDeltaTime*1.5f;
        x %= 1;

        x2+=Time.fixedDeltaTime/2;
        x2 %= 1;
        ((Renderer)line).material.SetTextureOffset ("_MainTex", new Vector2(x, 0));
        ((Renderer)line).material.mainTextureScale = new Vector2((distance/8), 1);
        ((Renderer)line2).material.SetTextureOffset ("_MainTex", new Vector2(x2, 0));
        ((Renderer)line2).material.mainTextureScale = new Vector2(distance, 1);
        
    }
    
    public void onHeroDie(Heros hero){
        if( from == hero.transform || to == hero.transform)
        {
            gameObject.SetActive(false);
        }
    }
    
}
