/// <summary>
/// Homogeneous 4x4 matrix, row major: mRC is row R, column C, and the translation sits in the
/// last column (m03, m13, m23). A new matrix is the identity.
/// </summary>
public class HMatrixf
{
	public float m00, m01, m02, m03;
	public float m10, m11, m12, m13;
	public float m20, m21, m22, m23;
	public float m30, m31, m32, m33;
	
	public HMatrixf() {
		MakeIdentity();
	}
	
	public void MakeIdentity()
	{
		m00 = 1f; m01 = 0f; m02 = 0f; m03 = 0f;
		m10 = 0f; m11 = 1f; m12 = 0f; m13 = 0f;
		m20 = 0f; m21 = 0f; m22 = 1f; m23 = 0f;
		m30 = 0f; m31 = 0f; m32 = 0f; m33 = 1f;
	}
	
	/// <summary>
	/// Sets the diagonal only, so a translation set before or after is kept.
	/// </summary>
	public void SetScale(float x, float y, float z)
	{
		m00 = x; m11 = y; m22 = z;
	}
	
	/// <summary>
	/// Sets the last column only, so a scale set before or after is kept.
	/// </summary>
	public void SetTranslation(float x, float y, float z)
	{
		m03 = x; m13 = y; m23 = z;
	}
}

// EOF
