/*
 * Declares how a receiver takes in descriptions: a general describe call, with or without a
 * transformed flag, plus one method for each kind (line, point, triangle, text, quad, compound).
 */
namespace TelnoNo.DataModel
{
	public interface IDesignerDescriptionProtocol
	{
		double imageScaleAtPoint(float[] point);
		void describe(Designer3DDescription desc, bool transformed);
		void describe(Designer3DDescription desc);
		void describeLine(Designer3DLineDescription line);
		void describePoint(Designer3DPointDescription point);
		void describeTriangle(Designer3DTriangleDescription triangle);
		void describeText(Designer3DTextDescription text);
		void describeCompound(Designer3DDescription compound);
		void describeQuad(Designer3DQuadDescription quad);
	}
}
