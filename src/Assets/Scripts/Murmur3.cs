using System;

internal class Murmur3
{
    public Murmur3()
    {
    }
    
    /**
    * @brief MurmurHash3 implementation.
    * @param array Char array.
    * @return Returns hash.
    */
    public static uint MurmurHash3_32bit(char[] array)
    {
        uint c1 = 0xcc9e2d51;
        uint c2 = 0x1b873593;
        uint m = 5;
        uint n = 0xe6546b64;
        
        // Initialize hash
        uint hash = 0x1de04381;
        
        uint len = (uint) (array.Length * 4);
        
        // Process actual message one block at a time
        for (int i = 0; i < array.Length; i++)
        {
            uint hex = (uint) array[i];
            
            uint k1 = (hex);
            
            // Apply super-mixer
            k1 *= c1;
            
            // Rotate
            k1 = (k1 << 15) | (k1 >> 17);
            
            // Apply super-mixer with different constant
            k1 *= c2;
            
            // Combine hash
            hash ^= k1;
            
            // Rotate
            hash = ((hash << 13) | (hash >> 19)) * m + n;
        }
        
        // Finalization
        
        // Length of the message
        hash ^= len;
        
        // Fmix (final mix to avalanche all bits)
        hash ^= (hash >> 16);
        hash *= 0x85ebca6b;
        hash ^= (hash >> 13);
        hash *= 0xc2b2ae35;
        hash ^= (hash >> 16);
        
        return hash;
    }
}
