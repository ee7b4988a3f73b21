/*
 * Builds a square grid of minimap cells from the level generator's tile grid. CreateCells sizes
 * the content panel and clears its old cells. It then creates one defaultCell per tile and stores
 * each in levelImages, indexed [row j][column i] like levelTiles.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MapInterface : MonoBehaviour
{
    public Sprite defaultCellSprite;
    public Sprite defaultCellSprite2;
    public GameObject defaultCell;

    void Start()
    {
    }

    public Transform content;
    public LevelGenerator levelGenerator;
    public ScrollRect scrollRect;

    public Image[][] levelImages;

    public void CreateCells()
    {
        RectTransform panel = content.GetComponent<RectTransform>();

        panel.offsetMin = new Vector2(0, 0);
        // The panel grows to 100 units per tile on each axis from its lower-left corner, so a
        // levelSize of 5 gives 500 by 500.
        panel.offsetMax = new Vector2(levelGenerator.levelSize * 100, levelGenerator.levelSize * 100);


        foreach (Transform child in content)
        {
            // Destroy is deferred until the end of the frame, so the old cells still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }

        levelImages = new Image[levelGenerator.levelSize][];

        for (int i = 0; i < levelGenerator.levelSize; ++i)
        {
            levelImages[i] = new Image[levelGenerator.levelSize];
        }

        //create map without unknown cells
        for (int j = 0; j < levelGenerator.levelSize; ++j)
        {
            for (int i = 0; i < levelGenerator.levelSize; ++i)
            {
                // Tiles that test false get a plain gray cell with no sprite; the others show the
                // tile's minimap sprite on white.
                if (!levelGenerator.levelTiles[j][i])
                {
                    levelImages[j][i] = Instantiate(defaultCell, content).GetComponent<Image>();
                    levelImages[j][i].sprite = null;
                    levelImages[j][i].color = Color.gray;

                    if (scrollRect)
                    {
                        // This runs once per empty tile, so the last empty tile in loop order
                        // decides where the scroll view's content ends up.
                        scrollRect.content.localPosition = -levelImages[j][i].rectTransform.localPosition;
                    }
                }
                else
                {
                    levelImages[j][i] = Instantiate(defaultCell, content).GetComponent<Image>();
                    levelImages[j][i].color = Color.white;
                    levelImages[j][i].sprite = levelGenerator.levelTiles[j][i].miniMapSprite;
                }
            }
        }        
    }
}
