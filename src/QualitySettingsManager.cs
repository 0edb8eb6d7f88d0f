/*
 * At wake, switches to the Unity quality level whose lowercased name matches the configured index.
 * On low quality or under 512 MB of memory, it halves texture resolution by dropping the top
 * mipmap. It then sets the graphics tier from the configured shader tier, leaving it unchanged for
 * other tiers.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class QualitySettingsManager : MonoBehaviour
{
	private void Awake()
	{
		SetQualitySettings();
		SelectShaderHardwareTier();
	}

	private void SetQualitySettings()
	{
		string configureQualityName = QualityIndex.Instance.GetIndexAsString();

		string[] qualityLevelNames = QualitySettings.names;

		int qualityLevel = QualitySettings.GetQualityLevel();

		for (int i = 0; i < qualityLevelNames.Length; i++)
		{
			// Only the Unity names are lowercased, so the configured name must already be
			// lowercase.
			if (qualityLevel != i && configureQualityName.Equals(qualityLevelNames[i].ToLower()))
			{
				QualitySettings.SetQualityLevel(i, true);
				break;
			}
		}

		if (QualityIndex.Instance.GetIndex() == QualityIndexType.Low || SystemInfo.systemMemorySize < 512)
		{
			QualitySettings.masterTextureLimit = 1;
		}
	}

	private void SelectShaderHardwareTier()
	{
		switch (QualityIndex.Instance.GetShaderTier())
		{
			case ShaderTierType.Optimized:
				Graphics.activeTier = GraphicsTier.Tier1;
				break;
			case ShaderTierType.Full:
				Graphics.activeTier = GraphicsTier.Tier3;
				break;
		}
	}
}
