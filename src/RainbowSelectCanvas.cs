using UnityEngine;
using UnityEngine.UI; 

public class RainbowSelectCanvas : MonoBehaviour
{

    public Texture2D rainbow_texture;

    public Slider slider;

    public GameObject mainPageCanvas;
    bool key_down;

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Invoked from the UI when the palette is clicked; maps the clicked pixel's colour to a slider
    /// level and leaves the slider unchanged when no rule matches.
    /// </summary>
    public void color_picker() { 
        // Mouse coordinates are truncated to whole pixels before the bounds test.
        float mousex = (int)Input.mousePosition.x;
        float mousey = (int)Input.mousePosition.y;

        Vector3[] v = new Vector3[4];
        // World corners come back in order bottom-left, top-left, top-right, bottom-right, so v[1]
        // and v[2] are the top corners.
        GetComponent<RectTransform>().GetWorldCorners(v);

        // Check that LBM was clicked inside of color palete
        if (v[0].x < mousex && v[2].x > mousex && v[0].y < mousey && v[1].y > mousey)
        {
            // below we compute the percent of the GUI image's height the cursor is at,
            // <height of image in px> * ((ymax - ymin) - (mouseY - ymin)) / (ymax - ymin)
            float y = rainbow_texture.height * ((v[0].y - v[1].y) - (mousey - v[1].y)) / (v[0].y - v[1].y);

            // then we compute the percent from the left of the image the cursor is at,
            // <width of image in px> * (mouseX - xmin) / (xmax - xmin)
            float x = rainbow_texture.width * (mousex - v[0].x) / (v[2].x - v[0].x);

            // get color at x and y, where x and y are rounded down ints, the pixel we want
            Color real_color = rainbow_texture.GetPixel((int)Mathf.Floor(x), (int)Mathf.Floor(y));

            // Transparent or white pixels set no level; assigning white to the local has no
            // further effect.
            if (real_color.a == 0 || real_color == Color.white)
                real_color = Color.white;
            else if (real_color.r > 0.96 && real_color.g < 0.52)
            {
                // Order matters: the red and green thresholds overlap, so the first matching test
                // wins; for example r 0.97 with g 0.5 gives 7, but r 0.97 with g 0.6 gives 6.
                slider.value = 7;
            }
            else if (real_color.r > 0.94)
            {
                slider.value = 6;
            }
            else if (real_color.r > 0.89)
            {
                slider.value = 5;
            }
            else if (real_color.g > 0.96)
            {
                // Level 4 is never assigned by any branch.
                slider.value = 3;
            }
            else if (real_color.g > 0.90)
            {
                slider.value = 2;
            }
            else if (real_color.r < 0.6)
            {
                slider.value = 1;
            }
            else if (real_color.r > 0.7)
            {
                slider.value = 0;
            }
        }
    }


}
