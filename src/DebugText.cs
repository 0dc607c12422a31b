/*
 * Rebuilds an on-screen debug readout every frame from player, rope and game state. It also shows
 * a frame count refreshed once per second and any lines added through AddWord.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour {

    public static DebugText instance;

    public PlayerControl PC;
    public Text dText;
    public MeshFilter mf;

    float fps;
    float _fps;
    float curTime;
    string addword;

    private void Awake()
    {
        instance = this;
        curTime = Time.realtimeSinceStartup;
    }
    string t = "";
    private void Update()
    {
        t = "velocity " + PC.playerVelocity;
        t += "\nropeState " + Rope.ropeState;
        t += "\nmCude mesh readable " + mf.mesh.isReadable;
        t += "\nGame Difficult " + GameManager.GameDifficulty;
        // Any exception while reading the rope direction, such as no rope being attached, shows
        // "No Rope" instead.
        try {
            t += "\nMove Dir " + PC.rope.GetDir();
        } catch {
            t += "\nNo Rope ";
        }
        t += "\nPlayer Height " + GameManager.playerHeight;
        _fps++;
        t += "\n FPS " + fps;
        // The value shown is the frame count of the last full second-long window, so it reads 0
        // during the first second.
        if (Time.realtimeSinceStartup > curTime + 1) {
            fps = _fps;
            _fps = 0;
            curTime = Time.realtimeSinceStartup;
        }
        t += "\n" + addword;
        dText.text = t;
    }
    
    public void AddWord(string aw) {
        // Lines pile up until InitAddWord clears them, and each one starts with a newline.
        addword = addword + "\n" + aw;
    }
    public void InitAddWord() {
        addword = "";
    }
}
