// Stand-in for NGUI 2's UITexture: a widget showing its material (kept by UIWidget).
public class UITexture : UIWidget
{
}
