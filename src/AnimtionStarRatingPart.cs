// The part rating's star animation (the PartRating scene): how many stars it shows.
using UnityEngine;

public class AnimtionStarRatingPart : MonoBehaviour
{
    public static int NumberStar;
}
