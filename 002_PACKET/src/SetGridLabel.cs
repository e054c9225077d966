/*
 * Loads a text asset, cuts it at line boundaries into chunks of about 7000 characters, and shows
 * each chunk in its own UILabel under its own UIPanel, with styling copied from m_LabelPrefab.
 * Start builds the children once. Update then stacks the labels every frame, placing each one
 * directly below the previous one by its current height.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class SetGridLabel : MonoBehaviour
{
    public int m_UsePanelDepth = 0;
    public UILabel          m_LabelPrefab   = null;
    public string           m_TextAssetPath = null;
    private List<UILabel>   m_LabelList     = new List<UILabel>();


    void Awake()
    {

    }

    void Start()
    {
        CreateLabels();
    }
    
    void OnDestroy()
    {

    }

    void Update()
    {
        UpdateLabelPosition();
    }
    
    private void CreateLabels()
    {
        // Destroys any existing children, including panels from an earlier build, before new ones
        // are made.
        NGUITools.DestroyChildren(transform);
        
        // Text Load
        TextAsset txtAsset = jRes.LoadData<TextAsset>(m_TextAssetPath, "None");
        // Reads the asset's raw bytes line by line. ReadLine drops line terminators, and each one
        // is added back as a single \n.
        StreamReader txtStreamReader = new StreamReader(new MemoryStream(txtAsset.bytes));
        
        // Text 파싱
        StringBuilder srcText = new StringBuilder();
        List<string>  splitText = new List<string>();
        int           currCharCount = 0;
        do
        { 
            string textLine = txtStreamReader.ReadLine();

            currCharCount += textLine.Length;
            srcText.Append(textLine + "\n");

            // A chunk closes once its running count exceeds 7000, so a chunk can run past 7000 by
            // up to one line, and newlines are not counted. For example, lines of 4000 and 3500
            // characters close a chunk of 7500 characters plus two newlines.
            if (currCharCount > 7000)
            {
                splitText.Add(srcText.ToString());
                srcText.Clear();
                currCharCount = 0;
            } 
        } while (!txtStreamReader.EndOfStream);

        txtStreamReader.Dispose();

        // Adds the tail that never crossed the threshold, so a short file still gives one label.
        if (srcText.Length > 0)
        {
            splitText.Add(srcText.ToString());
        }
        
        for (int i = 0; i < splitText.Count; ++i)
        {
            // 패널 만들고
            GameObject panelObject = new GameObject("Panel" + i);
            panelObject.layer = this.gameObject.layer;
            panelObject.transform.parent = transform;
            panelObject.transform.localPosition = Vector3.zero;
            panelObject.transform.localScale = Vector3.one;

            UIPanel uiPanel = panelObject.AddComponent<UIPanel>();
            uiPanel.depth = m_UsePanelDepth;

            // 라벨 만들고
            GameObject labelObject = new GameObject("Label" + i);
            labelObject.layer = this.gameObject.layer;
            labelObject.transform.parent = panelObject.transform;
            labelObject.transform.localScale = Vector3.one;

            UILabel uiLabel = labelObject.AddComponent<UILabel>();
            uiLabel.fontSize            = m_LabelPrefab.fontSize;
            uiLabel.overflowMethod      = m_LabelPrefab.overflowMethod;
            uiLabel.alignment           = m_LabelPrefab.alignment;
            uiLabel.keepCrispWhenShrunk = m_LabelPrefab.keepCrispWhenShrunk;
            uiLabel.applyGradient       = m_LabelPrefab.applyGradient;
            uiLabel.effectStyle         = m_LabelPrefab.effectStyle;
            uiLabel.effectColor         = m_LabelPrefab.effectColor;
            uiLabel.effectDistance      = m_LabelPrefab.effectDistance;
            uiLabel.spacingX            = m_LabelPrefab.spacingX;
            uiLabel.spacingY            = m_LabelPrefab.spacingY;
            uiLabel.useFloatSpacing     = m_LabelPrefab.useFloatSpacing;            
            uiLabel.color               = m_LabelPrefab.color;            
            uiLabel.width               = m_LabelPrefab.width;
            uiLabel.depth               = m_LabelPrefab.depth;
            // The top-left pivot makes localPosition the label's top edge, which the stacking in
            // UpdateLabelPosition relies on.
            uiLabel.pivot               = UIWidget.Pivot.TopLeft;
            uiLabel.text = splitText[i];
            
            labelObject.transform.localPosition = Vector3.zero;

            m_LabelList.Add(uiLabel);
        }
    }

    private void UpdateLabelPosition()
    {
        int yPos = 0;

        for (int i = 0; i < m_LabelList.Count; ++i)
        {
            UILabel label = m_LabelList[i];
            GameObject labelOwnerObj = label.gameObject;

            Vector3 localPos = labelOwnerObj.transform.localPosition;
            localPos.y = yPos;

            // Label Position 설정
            labelOwnerObj.transform.localPosition = localPos;
            
            // Moves down by this label's height. For example, heights of 900 and 850 put three
            // labels at y 0, -900 and -1750.
            yPos -= label.height;
        }
    }
}
