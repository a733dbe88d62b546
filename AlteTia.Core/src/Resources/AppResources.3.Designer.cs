namespace AlteTia.Core.Resources {
    public partial class AppResources {

        public static string DB_EQUIPMENT_TREASURE_MEDAL_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_TREASURE_MEDAL_NAME", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_TRUE_MASTER_SWORD_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_TRUE_MASTER_SWORD_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_TRUE_MASTER_SWORD_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_TRUE_MASTER_SWORD_NAME", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_TYCOON_WALLET_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_TYCOON_WALLET_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_TYCOON_WALLET_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_TYCOON_WALLET_NAME", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WATER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WATER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WATER_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WATER_NAME", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WHIP_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WHIP_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WHIP_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WHIP_NAME", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WOODEN_SHIELD_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WOODEN_SHIELD_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_EQUIPMENT_WOODEN_SHIELD_NAME {
            get {
                return ResourceManager.GetString("DB_EQUIPMENT_WOODEN_SHIELD_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_AMBER_RELIC_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_AMBER_RELIC_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_AMBER_RELIC_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_AMBER_RELIC_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_ANCIENT_FLOWER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_ANCIENT_FLOWER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_ANCIENT_FLOWER_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_ANCIENT_FLOWER_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_BIRD_FEATHER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_BIRD_FEATHER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_BIRD_FEATHER_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_BIRD_FEATHER_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_BLESSED_BUTTERFLY_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_BLESSED_BUTTERFLY_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_BLESSED_BUTTERFLY_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_BLESSED_BUTTERFLY_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_BLUE_BIRD_FEATHER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_BLUE_BIRD_FEATHER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_BLUE_BIRD_FEATHER_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_BLUE_BIRD_FEATHER_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_DEKU_HORNET_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_DEKU_HORNET_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_DEKU_HORNET_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_DEKU_HORNET_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_DINS_FLAME_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_DINS_FLAME_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_DINS_FLAME_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_DINS_FLAME_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_DUSK_RELIC_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_DUSK_RELIC_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_DUSK_RELIC_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_DUSK_RELIC_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_ELDIN_ORE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_ELDIN_ORE_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_ELDIN_ORE_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_ELDIN_ORE_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_ELDIN_ROLLER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_ELDIN_ROLLER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_ELDIN_ROLLER_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_ELDIN_ROLLER_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_EVIL_CRYSTAL_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_EVIL_CRYSTAL_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_EVIL_CRYSTAL_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_EVIL_CRYSTAL_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_FARON_GRASSHOPPER_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_FARON_GRASSHOPPER_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_FARON_GRASSHOPPER_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_FARON_GRASSHOPPER_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_FARORES_FLAME_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_FARORES_FLAME_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_FARORES_FLAME_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_FARORES_FLAME_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_GERUDO_DRAGONFLY_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_GERUDO_DRAGONFLY_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_GERUDO_DRAGONFLY_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_GERUDO_DRAGONFLY_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_GODDESS_PLUME_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_GODDESS_PLUME_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_GODDESS_PLUME_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_GODDESS_PLUME_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_GOLDEN_SKULL_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_GOLDEN_SKULL_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_GOLDEN_SKULL_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_GOLDEN_SKULL_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_HORNET_LARVAE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_HORNET_LARVAE_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_HORNET_LARVAE_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_HORNET_LARVAE_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_HYLIAS_BLESSING_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_HYLIAS_BLESSING_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_HYLIAS_BLESSING_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_HYLIAS_BLESSING_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_JELLY_BLOB_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_JELLY_BLOB_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_JELLY_BLOB_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_JELLY_BLOB_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_LANAYRU_ANT_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_LANAYRU_ANT_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_LANAYRU_ANT_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_LANAYRU_ANT_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_LIZARD_TAIL_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_LIZARD_TAIL_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_LIZARD_TAIL_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_LIZARD_TAIL_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_MONSTER_CLAW_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_MONSTER_CLAW_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_MONSTER_CLAW_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_MONSTER_CLAW_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_MONSTER_HORN_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_MONSTER_HORN_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_MONSTER_HORN_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_MONSTER_HORN_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_NAYRUS_FLAME_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_NAYRUS_FLAME_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_NAYRUS_FLAME_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_NAYRUS_FLAME_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_ORNAMENTAL_SKULL_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_ORNAMENTAL_SKULL_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_ORNAMENTAL_SKULL_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_ORNAMENTAL_SKULL_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_SAND_CICADA_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_SAND_CICADA_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_SAND_CICADA_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_SAND_CICADA_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_SKY_STAG_BEETLE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_SKY_STAG_BEETLE_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_SKY_STAG_BEETLE_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_SKY_STAG_BEETLE_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_SKYLOFT_MANTIS_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_SKYLOFT_MANTIS_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_SKYLOFT_MANTIS_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_SKYLOFT_MANTIS_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_STARRY_FIREFLY_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_STARRY_FIREFLY_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_STARRY_FIREFLY_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_STARRY_FIREFLY_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_TUMBLEWEED_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_TUMBLEWEED_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_TUMBLEWEED_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_TUMBLEWEED_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_VOLCANIC_LADYBUG_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_VOLCANIC_LADYBUG_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_VOLCANIC_LADYBUG_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_VOLCANIC_LADYBUG_NAME", resourceCulture);
            }
        }

        public static string DB_ITEMS_WOODLAND_RHINO_BEETLE_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_ITEMS_WOODLAND_RHINO_BEETLE_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_ITEMS_WOODLAND_RHINO_BEETLE_NAME {
            get {
                return ResourceManager.GetString("DB_ITEMS_WOODLAND_RHINO_BEETLE_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_01_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_01_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_01_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_01_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_02_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_02_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_02_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_02_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_03_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_03_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_03_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_03_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_04_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_04_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_04_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_04_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_05_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_05_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_05_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_05_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_06_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_06_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_06_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_06_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_07_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_07_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_07_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_07_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_08_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_08_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_08_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_08_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_09_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_09_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_09_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_09_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_10_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_10_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_10_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_10_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_11_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_11_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_11_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_11_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_12_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_12_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_12_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_12_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_13_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_13_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_13_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_13_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_14_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_14_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_14_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_14_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_15_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_15_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_15_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_15_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_16_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_16_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_16_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_16_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_17_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_17_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_17_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_17_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_18_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_18_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_18_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_18_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_19_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_19_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_19_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_19_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_20_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_20_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_20_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_20_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_21_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_21_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_21_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_21_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_22_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_22_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_22_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_22_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_23_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_23_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_23_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_23_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_24_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_24_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_24_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_24_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_25_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_25_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_25_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_25_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_26_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_26_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_26_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_26_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_27_DESCRIPTION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_27_DESCRIPTION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_27_NAME {
            get {
                return ResourceManager.GetString("DB_MAP_ENTIRES_GRATITUDE_CRYSTALS_27_NAME", resourceCulture);
            }
        }

        public static string DB_MAP_ENTRIES_ANCIENT_CISTERN_REGION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTRIES_ANCIENT_CISTERN_REGION", resourceCulture);
            }
        }

        public static string DB_MAP_ENTRIES_BAMBOO_ISLAND_REGION {
            get {
                return ResourceManager.GetString("DB_MAP_ENTRIES_BAMBOO_ISLAND_REGION", resourceCulture);
            }
        }
    }
}
