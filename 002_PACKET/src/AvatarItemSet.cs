/*
 * Lists the avatar keys making up one avatar item set; the list starts empty.
 */
using System.Collections.Generic;

public class AvatarItemSet
{
    public List<AvatarKeyType> partsList = new List<AvatarKeyType>();
}
