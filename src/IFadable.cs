/// <summary>
/// Something whose alpha a FadeTransition can fade.
/// </summary>
public interface IFadable
{
	void SetAlpha(float alpha);

	float GetAlpha();
}
