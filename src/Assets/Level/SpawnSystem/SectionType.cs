/// <summary>
/// Section and obstacle kinds; Standard and None are the zero defaults.
/// </summary>
public enum SectionType {
	Standard, End, EndAny, Start, Random, Slide
}

public enum ObstacleType {
	None, Crate
}
