/*
 * Groups the mesh warp's text keys under one short class name. Each constant holds the
 * LanguageItem member of the same name, so LS.X and LanguageItem.X are the same value and either
 * can be passed wherever a LanguageItem is expected.
 */
namespace RenleZa
{
    /// <summary>
    /// Text keys of the mesh warp, named by their resource ids.
    /// </summary>
    public static class LS
    {
        /// <summary>
        /// Because these are const, each value is copied into the calling code at compile time. If
        /// LanguageItem is renumbered, any other assembly that reads these constants must be
        /// rebuilt to see the new values.
        /// </summary>
        public const LanguageItem TRID_CHANGE_RESOLUTION_ON_APPLY = LanguageItem.TRID_CHANGE_RESOLUTION_ON_APPLY;
        public const LanguageItem TRID_CHANGE_RESOLUTION_ON_APPLY_TT = LanguageItem.TRID_CHANGE_RESOLUTION_ON_APPLY_TT;
        public const LanguageItem TRID_FILL_BACKGROUND_WITH_SPECIFIED_COLOR = LanguageItem.TRID_FILL_BACKGROUND_WITH_SPECIFIED_COLOR;
        public const LanguageItem TRID_FILL_COLOR = LanguageItem.TRID_FILL_COLOR;
        public const LanguageItem TRID_FIX_INNER_POINTS = LanguageItem.TRID_FIX_INNER_POINTS;
        public const LanguageItem TRID_FIX_INNER_POINTS_TT = LanguageItem.TRID_FIX_INNER_POINTS_TT;
        public const LanguageItem TRID_HAVE_TO_CROP_THE_IMG = LanguageItem.TRID_HAVE_TO_CROP_THE_IMG;
        public const LanguageItem TRID_INVERT_HORIZONTALLY = LanguageItem.TRID_INVERT_HORIZONTALLY;
        public const LanguageItem TRID_INVERT_THE_IMG_HORIZONTALLY_FOR_TRANSIENT_EFFECT = LanguageItem.TRID_INVERT_THE_IMG_HORIZONTALLY_FOR_TRANSIENT_EFFECT;
        public const LanguageItem TRID_INVERT_THE_IMG_VERTICALLY_FOR_TRANSIENT_EFFECT = LanguageItem.TRID_INVERT_THE_IMG_VERTICALLY_FOR_TRANSIENT_EFFECT;
        public const LanguageItem TRID_INVERT_VERTICALLY = LanguageItem.TRID_INVERT_VERTICALLY;
        public const LanguageItem TRID_KEEP_COLUMN_COUNT = LanguageItem.TRID_KEEP_COLUMN_COUNT;
        public const LanguageItem TRID_KEEP_COLUMN_COUNT_TT = LanguageItem.TRID_KEEP_COLUMN_COUNT_TT;
        public const LanguageItem TRID_KEEP_ROW_COUNT = LanguageItem.TRID_KEEP_ROW_COUNT;
        public const LanguageItem TRID_KEEP_ROW_COUNT_TT = LanguageItem.TRID_KEEP_ROW_COUNT_TT;
        /// <summary>
        /// Keys ending in _TT sit next to their base key. A key added to LanguageItem for this
        /// effect needs its own constant here before LS can name it.
        /// </summary>
        public const LanguageItem TRID_MESH_WARP_COLUMNS = LanguageItem.TRID_MESH_WARP_COLUMNS;
        public const LanguageItem TRID_MESH_WARP_COLUMNS_TT = LanguageItem.TRID_MESH_WARP_COLUMNS_TT;
        public const LanguageItem TRID_MESH_WARP_ROWS = LanguageItem.TRID_MESH_WARP_ROWS;
        public const LanguageItem TRID_MESH_WARP_ROWS_TT = LanguageItem.TRID_MESH_WARP_ROWS_TT;
        public const LanguageItem TRID_SUITABLE_FOR_MERGE_EFFECTS = LanguageItem.TRID_SUITABLE_FOR_MERGE_EFFECTS;
        public const LanguageItem TRID_SUITABLE_FOR_MERGE_EFFECTS_TT = LanguageItem.TRID_SUITABLE_FOR_MERGE_EFFECTS_TT;
        public const LanguageItem TRID_TILE = LanguageItem.TRID_TILE;
    }
}
