/*
 * Gives each tile at most one pickup, chosen by distance travelled. A tile that can hold
 * collectibles tries a gem first, then a generated collectible, then a daily-challenge letter.
 * Coins are tried whenever none of those was placed. Each of the four generators keeps its own
 * per-run state, and NewGame resets all four together.
 */
using UnityEngine;

/// <summary>
/// Places gems, generated collectibles, daily-challenge letters and coins on tiles, with the chance
/// of each depending on the distance travelled.
/// </summary>
public class AdvanceCollectiblesSetter :  CollectiblesSetter {
    
    private GemsController gemController;
    private CollectibleGenerator collectibleGenerator;
    private CoinsController coinsController;

    public AdvanceCollectiblesSetter(){
        // Starts with every kind of pickup allowed. Setting this flag later skips gems, letters
        // and coins, so only CollectibleGenerator results are placed.
        AreOnlyPowerUpsEnabled = false;
        gemController = new GemsController();
        charController = new CharsConroller();
        collectibleGenerator = new CollectibleGenerator();
        coinsController = new CoinsController();
    }

    public CharsConroller charController { get; private set; }
    public bool AreOnlyPowerUpsEnabled { get; set; }

    
    public override void SetTileCollectibles(TileProp tile, float distance){
        TileProp tp = tile.GetComponent<TileProp>();
        bool generateCommonCollectible = true;
        if(tp.CanHaveCollectables){
            if(!AreOnlyPowerUpsEnabled && gemController.GenerateGem(distance)){
                tp.EnableCollectible("GEM");
                generateCommonCollectible = false;                
            }else{
                // Runs even when only power-ups are enabled. A null result means the generator
                // chose nothing for this tile, and the letter is tried next.
                string collectible = collectibleGenerator.GenerateCollectible(distance);
                if(collectible!=null){
                    tp.EnableCollectible(collectible);
                    generateCommonCollectible = false;
                }else if(!AreOnlyPowerUpsEnabled && charController.GenerateChar(distance)){
                    // Today's next letter of the daily challenge.
                    tp.EnableChar(charController.GetWord()[charController.nextChar]);
                    generateCommonCollectible = false;
                }
            }
        }
        // Coins also go on tiles that cannot have collectibles, because generateCommonCollectible
        // stays true when CanHaveCollectables is false.
        if(!AreOnlyPowerUpsEnabled && generateCommonCollectible){
            string c = coinsController.GenerateCoin(distance);
            if(c!=null){
                tp.EnableAllCommonCollectibles(c);
            }
        }
    }
    /// <summary>
    /// Each generator is reset in turn, so a new run starts without state left over from the last
    /// one.
    /// </summary>
    public override void NewGame(){
        gemController.NewGame();
        charController.NewGame();
        collectibleGenerator.NewGame();
        coinsController.NewGame();        
    }
    
}
