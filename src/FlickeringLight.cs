/*
 * Flickers a Light by multiplying its starting intensity by a periodic or random wave each frame,
 * and matches the emission of one renderer material to it. After timeToFlickerOut seconds run out
 * the light is switched off, and from 0.1 seconds before that the sparks object is enabled and the
 * emission turned black.
 */
using UnityEngine;

public enum enWaveFunctions{
	sine,
	triangle,
	square,
	sawtooth,
	inverted_saw,
	noise
}

public class FlickeringLight : MonoBehaviour {
	public float amplitude = 1.0f;
	public float frequency = 0.5f;
	public bool  affectsIntensity = true; 
	public float timeToFlickerOut;
	public Material lightBulb;
	public int materialNumber;
	public Light lightToFlicker;
	public GameObject sparks;
	public enWaveFunctions waveFunction;
    public float offset;
    public float phase;

    private Color originalColor;
    private float originalIntensity;
    // Use this for initialization
    void Start(){
		// The index must fall within the renderer's material array; otherwise lightBulb stays as
		// assigned in the Inspector.
		if(materialNumber >=0 && 
		   materialNumber <= gameObject.GetComponent<Renderer>().materials.Length-1 && 
		   gameObject.GetComponent<Renderer>().materials[materialNumber]!=null){

			lightBulb = gameObject.GetComponent<Renderer>().materials[materialNumber];
            originalColor = lightBulb.GetColor("_EmissionColor");
		}
        originalIntensity = lightToFlicker.intensity;
	}

	// Update is called once per frame
	void Update() {
		timeToFlickerOut -= Time.deltaTime;
		//update light intensity
		if(timeToFlickerOut >= 0){
			float value = originalIntensity * EvalWave();
            if (affectsIntensity)
            {
				lightToFlicker.intensity = value;
			}
		}else{
            if (lightToFlicker != null)
            {
				lightToFlicker.enabled = false;
			}
		}
		if(timeToFlickerOut <= 0.1f){
			if(sparks!=null)
				sparks.SetActive(true);
			if(lightBulb!=null)
				lightBulb.SetColor("_EmissionColor", Color.black);
		}else if(lightToFlicker.intensity <= 2.1f){
			lightBulb.SetColor("_EmissionColor", Color.black);
		}else{
			lightBulb.SetColor("_EmissionColor",originalColor);
		}
	}

	float EvalWave(){
		float val = (Time.time + phase) * frequency;
		// Keeps only the fractional part, a cycle position in [0, 1): time 3, phase 0, frequency
		// 0.5 gives 1.5, then 0.5.
		val -= Mathf.Floor(val);

		float val2;
		if(waveFunction == enWaveFunctions.sine){
			val2 = Mathf.Sin(val * 2*Mathf.PI);
		}else if(waveFunction == enWaveFunctions.triangle){
			// Triangle rises from -1 at 0 to 1 at 0.5 and back; sawtooth runs 0 to 1, inverted saw
			// 1 to 0, noise -1 to 1.
			if(val < 0.5F)
				val2 = 4 * val - 1;
			else
				val2 = -4 * val + 3;   
		}else if(waveFunction == enWaveFunctions.square){
			if(val < 0.5F)
				val2 = 1;
			else
				val2 = -1;
		}else if(waveFunction == enWaveFunctions.sawtooth){
			val2 = val;
		}else if(waveFunction == enWaveFunctions.inverted_saw){
			val2 = 1 - val;
		}
		else if(waveFunction == enWaveFunctions.noise){
			val2 = 1 - (Random.value * 2);
		}
		else{
			val2 = 1;
		}
		return (val2 * amplitude) + offset;
	}
}
