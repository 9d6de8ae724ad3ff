/*
 * Shows each PNG in the streaming-assets "splash" folder on the scene object named "splash", one
 * after another, then switches the game to the Menu state. Awake initializes BetterStreamingAssets
 * and lists the files, so it must run before the Start coroutine. Each image fades in, holds, and
 * fades out. GetSprite and LoadTexturePNG turn a file's bytes into a sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Game.Managers.GameManager;
using System.IO;
using DG.Tweening;
using Zenject;

public class SplashPlayer : MonoBehaviour
{
    private string[] files;
    private GameManager _gameManager;

    [Inject]
    public void Construct(GameManager gameManager)
    {
        _gameManager = gameManager;
    }

    public void Awake()
    {
        BetterStreamingAssets.Initialize();
        // Only the file name of each returned path is reused below, re-prefixed with "splash/".
        files = BetterStreamingAssets.GetFiles("splash/", "*.png", SearchOption.TopDirectoryOnly);
    }

    IEnumerator Start()
    {
        for(int i = 0; i < files.Length; i++)
        {
            var sprite = GetSprite("splash/" + Path.GetFileName(files[i]));
            var image = GameObject.Find("splash").GetComponent<Image>();
            image.sprite = sprite;
            image.color = Color.white;
            image.preserveAspect = true;
            // The zero-length tween makes the image transparent, and the one-frame yield lets that
            // apply before the fade-in starts.
            image.DOFade(0.0f, 0.0f);
            yield return null;
            image.DOFade(1.0f, 1.0f);
            // The 1 s fade-in runs inside this 3 s wait, so each image takes about 4 s including
            // the 1 s fade-out.
            yield return new WaitForSeconds(3.0f);
            image.DOFade(0.0f, 1.0f);
            yield return new WaitForSeconds(1.0f);
        }
        // With no files the loop is skipped and Menu is entered on the first Start frame.
        _gameManager.ChangeState(GameState.Menu);
        yield return null;
    }

    public static Sprite GetSprite(string filename)
    {
        Texture2D texture = LoadTexturePNG(filename);
        if (texture == null)
        {
            return null;
        }

        // Covers the whole texture with a bottom-left pivot.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    public static byte[] LoadBytes(string path)
    {
        return BetterStreamingAssets.ReadAllBytes(path);
    }

    public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.ARGB32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1)
    {
        var bytes = LoadBytes(path);

        // 1×1 placeholder; LoadImage resizes it to the PNG's own dimensions.
        Texture2D texture2D = new Texture2D(1, 1, format, isMipMap);
        texture2D.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        texture2D.LoadImage(bytes);
        return texture2D;
    }
}
